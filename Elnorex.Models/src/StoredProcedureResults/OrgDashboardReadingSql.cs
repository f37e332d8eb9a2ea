/*
 * Plain data row for one sensor on an organization dashboard: the controller and module it belongs
 * to, the sensor, its calibration metric, unit and sensor type, a reading value and time, and two
 * flags.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class OrgDashboardReadingSql
    {
        public Guid ModuleId { get; set; }

        public Guid ControllerId { get; set; }

        public string ControllerName { get; set; }

        public string DeviceId { get; set; }

        public string ModuleName { get; set; }

        public string ModuleSerialNumber { get; set; }

        public bool IsAggregate { get; set; }

        public ProductType ProductType { get; set; }

        public Guid SensorId { get; set; }

        public string SensorName { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        public DataPointMetric? CalibrationDataPointMetric { get; set; }

        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }

        public SensorType? CalibrationSensorType { get; set; }

        /// <summary>
        /// Value and Timestamp may be null; Timestamp is a DateTime, so no offset is carried,
        /// unlike the DateTimeOffset in ControllerDashboardReadingsSql.
        /// </summary>
        public decimal? Value { get; set; }

        public DateTime? Timestamp { get; set; }

        public bool ConvertedToRoom { get; set; }
    }
}
