/*
 * Describes one sensor to be set on a module: owning module Guid, name and hardware input. Its
 * optional fields hold calibration metric, unit, slope, intercept, value and temperature, plus
 * grow medium, soil EC and universal input types.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Services.CloudApi.Models
{
    public class Sensor
    {
        public Guid ModuleId { get; set; }
        public string Name { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public DataPointMetric? CalibrationDataPointMetric { get; set; }
        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }
        public float? CalibrationSlope { get; set; }
        public float? CalibrationIntercept { get; set; }
        public float? CalibrationValue { get; set; }
        public float? CalibrationTemperature { get; set; }
        public GrowMedium? GrowMedium { get; set; }
        public SoilECType? SoilEcType { get; set; }
        public UniversalInputType? UniversalInputType { get; set; }
    }
}
