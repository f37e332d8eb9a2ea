/*
 * State of one device at a timestamp: a boolean state, an optional manual flag, a throttle and a
 * BACnet value.
 */
using System;

namespace Elnorex.Models.Json
{
  public class DeviceState
  {
    public Guid DeviceId { get; set; }
    public bool State { get; set; }
    public bool? IsManual { get; set; }
    public int? Throttle { get; set; }
    public string BacnetValue { get; set; }
    public DateTime Timestamp { get; set; }
  }
}
