/*
 * A row of a stored procedure's result that gives one device's state for a controller dashboard:
 * its module's serial number and product type, on/off and manual flags, throttle, BACnet value and
 * timestamp.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ControllerDashboardDeviceStateSql
    {
        public string ModuleSerialNumber { get; set; }

        public ProductType ProductType { get; set; }

        public ParticleDevice ParticleDevice { get; set; }

        public bool? State { get; set; }

        public bool? IsManual { get; set; }

        public int? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
