using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// One reading of a heatmap sensor, as the history query returns it.
    /// </summary>
    public class HeatmapHistorySensor
    {
        public Guid SensorId { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public DataPointMetric? DataPointMetric { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public decimal? Value { get; set; }
        public DateTime? Timestamp { get; set; }
    }

    /// <summary>
    /// One state change of a heatmap device, as the history query returns it.
    /// </summary>
    public class HeatmapHistoryDevice
    {
        public Guid DeviceId { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsManual { get; set; }
        public int? Throttle { get; set; }
        public DateTime? Timestamp { get; set; }
    }
}
