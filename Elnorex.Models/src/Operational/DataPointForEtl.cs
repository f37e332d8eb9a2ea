using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// For ETL purposes, we don't need the entity and the navigation properties.
    /// We just need the relevant display information.
    /// </summary>
    public class DataPointForEtl
    {
        public long Id { get; set; }
        public int SensorId { get; set; }
        public decimal Value { get; set; }
        public DataPointMetric Metric { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public DateTime Timestamp { get; set; }

        public TimeSpan DayStartTime { get; set; }
        public TimeSpan DayEndTime { get; set; }
        public decimal TimeZoneOffset { get; set; }
        public bool TimeZoneObservesDaylightSaving { get; set; }

        public bool EnableHighFrequencyJournalData { get; set; }
    }
}
