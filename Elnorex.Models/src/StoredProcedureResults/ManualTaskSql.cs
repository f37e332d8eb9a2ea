/*
 * Plain data row for one manual task in a rule group: the target device or dosing recipe, how long
 * it runs, the output settings (throttle, BACnet value, unit and metric), an override flag, and
 * per-device settings in RuleDevices.
 */
using Elnorex.Models.Operational;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ManualTaskSql
    {
        public int Id { get; set; }

        public Guid Guid { get; set; }

        public Guid RuleGroupId { get; set; }

        public Guid? DeviceId { get; set; }

        public Guid? DosingRecipeId { get; set; }

        public TimeSpan Duration { get; set; }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public bool IsDeviceOverride { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public DataPointMetric? DataPointMetric { get; set; }

        public bool IsActive { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public IEnumerable<RuleDeviceSql> RuleDevices { get; set; }
    }
}
