/*
 * Describes a sensor on a module. ModuleId, a Name of at most 100 characters and the
 * ParticleSensor type are marked Required. The calibration values, grow medium, soil EC type,
 * universal input type and sort order are nullable, so an omitted value stays null rather than
 * taking a default.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class Sensor
    {
        [Required]
        public Guid ModuleId { get; set; }

        [Required]
        [StringLength(100)]
        public String Name { get; set; }

        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }

        public DataPointMetric? CalibrationDataPointMetric { get; set; }

        public Single? CalibrationSlope { get; set; }

        public Single? CalibrationIntercept { get; set; }

        public Single? CalibrationValue { get; set; }

        public Single? CalibrationTemperature { get; set; }

        public SensorType? CalibrationSensorType { get; set; }

        [Required]
        public Operational.ParticleSensor ParticleSensor { get; set; }

        public GrowMedium? GrowMedium { get; set; }

        public SoilECType? SoilEcType { get; set; }

        public UniversalInputType? UniversalInputType { get; set; }

        public Int32? SortId { get; set; }
    }
}
