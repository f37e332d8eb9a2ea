using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The BACnet object a device writes to (Name, e.g. "analog-output_1") with the metric and unit of its value.
    /// A thermostat-like object can be fed the reading of a source sensor at a set frequency.
    /// </summary>
    public class BacnetDevice : Entity
    {
        public string Name { get; set; }

        public DataPointMetric? DataPointMetric { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public TimeSpan? SourceSensorUpdateFrequency { get; set; }

        public virtual Sensor SourceSensor { get; set; }
    }
}
