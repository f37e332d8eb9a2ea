/*
 * Plain data row for one chart point: the sensor by numeric id and Guid, its name and particle
 * sensor, optional unit and metric, and a required value and timestamp.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class DataPointForChart
    {
        public int SensorId { get; set; }

        public Guid SensorGuid { get; set; }

        public string SensorName { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public DataPointMetric? DataPointMetric { get; set; }

        public decimal Value { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
