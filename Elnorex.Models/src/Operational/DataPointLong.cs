using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Created February 2020 to store sensor data at a high frequency rate.
    /// We anticipate mostly 30-second data coming in, but maintaining 1- to 15-
    /// second data on the end user's screen. This table's properties mirror
    /// the <see cref="DataPoint"/> class exactly, but CreateTimestamp is also added
    /// for potential querying purposes. 
    /// </summary>
    public class DataPointLong : IEntity<long>
    {
        public long Id { get; set; }
        public int SensorId { get; set; }
        public DataPointMetric Metric { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public decimal Value { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime CreateTimestamp { get; set; }
        public virtual Sensor Sensor { get; set; }
        /// <summary>
        /// Navigation property for last sensors in case this data point
        /// is the latest reported from it.
        /// </summary>
        public virtual ICollection<Sensor> LastSensors { get; set; }
    }
}
