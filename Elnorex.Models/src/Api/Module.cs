/*
 * Module settings sent by a client. Only Name is required. Group, aggregate parent, grow medium,
 * soil EC type, sort order, flow rate and thermostat source may be left null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class Module
    {
        [Required]
        public string Name { get; set; }
        public GrowMedium? GrowMedium { get; set; }
        public Guid? ModuleGroupId { get; set; }
        public Guid? AggregateModuleId { get; set; }
        public bool IsHidden { get; set; }
        public bool EnableOfflineAlerts { get; set; }
        public SoilECType? SoilECType { get; set; }
        public int? SortId { get; set; }
        public short? FlowRatePulsesPerGallon { get; set; }
        public Guid? ThermostatSourceSensorId { get; set; }
        public int DisplayUnitId { get; set; }
    }
}
