/*
 * Flat row for a dashboard device: the device, its controller, module and product type, plus
 * manual flag, on/off state, throttle and timestamp, all nullable, so a row may lack any of them.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class OrgDashboardDeviceStateSql
    {
        public Guid ControllerId { get; set; }
        public string ControllerName { get; set; }
        public string ModuleName { get; set; }

        public ProductType ProductType { get; set; }

        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public ParticleDevice ParticleDevice { get; set; }
        public bool? IsManual { get; set; }
        public bool? State { get; set; }
        public int? Throttle { get; set; }
        public DateTime? Timestamp { get; set; }
    }
}
