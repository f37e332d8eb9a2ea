/*
 * A device's state at one Timestamp: identity, name, ParticleDevice, type, optional State and
 * throttle, and a string Value.
 */
using System;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;

namespace Elnorex.Models.Api
{
  public class DeviceStateSlim
  {
    public Guid DeviceId { get; set; }
    public string Name { get; set; }
    public Operational.ParticleDevice ParticleDevice { get; set; }
    public DeviceType DeviceType { get; set; }
    public DeviceState? State { get; set; }
    public byte? Throttle { get; set; }
    public string Value { get; set; }
    public DateTime Timestamp { get; set; }
  }
}
