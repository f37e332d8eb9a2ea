/*
 * Carries one sensor reading row for a controller dashboard: module serial and product type, the
 * sensor's identity, its metric and unit, and the value with its time.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ControllerDashboardReadingsSql
    {
        public string ModuleSerialNumber { get; set; }

        public ProductType ProductType { get; set; }

        public string SensorSerialNumber { get; set; }

        /// <summary>
        /// SensorId, Value and Timestamp may be null, so a row can name a sensor without a reading.
        /// </summary>
        public Guid? SensorId { get; set; }

        public string SensorName { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        public DataPointMetric? DataPointMetric { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public decimal? Value { get; set; }

        public DateTimeOffset? Timestamp { get; set; }
    }
}
