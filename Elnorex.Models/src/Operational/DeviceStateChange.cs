/*
 * Holds one flat record of a device state change: the timestamp with its time-zone offset and
 * daylight-saving flag, the Guid and name of the controller, module and device, and the state
 * values. It has no behavior.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class DeviceStateChange
    {
        public DateTime DateTime { get; set; }

        public decimal TimeZoneOffset { get; set; }

        public bool TimeZoneObservesDaylightSaving { get; set; }

        public Guid ControllerId { get; set; }

        public string ControllerName { get; set; }

        public Guid ModuleId { get; set; }

        public string ModuleName { get; set; }

        public Guid DeviceId { get; set; }

        public string DeviceName { get; set; }

        public DeviceType DeviceType { get; set; }

        public bool IsActive { get; set; }

        public bool? IsManual { get; set; }

        public int? Throttle { get; set; }

        public string BacnetValue { get; set; }
    }
}
