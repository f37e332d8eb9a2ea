/*
 * Stores one recorded state of a device under a long key. LastDevices holds Device entities, the
 * type that points back to a state through LastDeviceState.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    public class DeviceStateLong : IEntity<long>
    {
        public long Id { get; set; }

        public int DeviceId { get; set; }

        public bool State { get; set; }

        public bool? IsManual { get; set; }

        public int? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public DateTime Timestamp { get; set; }

        public DateTime CreateTimestamp { get; set; }

        public virtual Device Device { get; set; }

        public virtual ICollection<Device> LastDevices { get; set; }
    }
}
