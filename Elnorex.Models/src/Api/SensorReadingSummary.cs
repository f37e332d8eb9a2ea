/*
 * Summarises minimum and maximum reading values for one sensor, with its type, unit and metric.
 * SensorTypeReadingSummary gives the same bounds for a sensor group named as a string, without any
 * sensor identity.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class SensorReadingSummary
    {
        public Guid SensorId { get; set; }
        public String Name { get; set; }
        public Operational.ParticleSensor ParticleSensor { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public DataPointMetric? DataPointMetric { get; set; }
        public Decimal MinValue { get; set; }
        public Decimal MaxValue { get; set; }
    }

    public class SensorTypeReadingSummary
    {
        public String SensorGroup { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public Decimal MinValue { get; set; }
        public Decimal MaxValue { get; set; }
    }
}
