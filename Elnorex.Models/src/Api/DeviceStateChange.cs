/*
 * One recorded device transition: active flag, optional manual flag and throttle, and when it
 * happened.
 */
using System;

namespace Elnorex.Models.Api
{
  public class DeviceStateChange
  {
    public bool IsActive { get; set; }
    public bool? IsManual { get; set; }
    public int? Throttle { get; set; }
    public DateTime DateTime { get; set; }
  }
}
