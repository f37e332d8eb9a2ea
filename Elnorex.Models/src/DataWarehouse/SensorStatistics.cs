using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.DataWarehouse
{
    /// <summary>
    /// A sensor's minimum, average and maximum reading over a day (TimeId null) or an hour of it, overall and split
    /// into its day and night parts, as the data warehouse stores them.
    /// </summary>
    public class SensorStatistics
    {
        public Guid ControllerId { get; set; }
        public string ControllerName { get; set; }
        public Guid ModuleId { get; set; }
        public string ModuleName { get; set; }
        public Guid SensorId { get; set; }
        public string SensorName { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public DataPointMetric DataPointMetric { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public int DateId { get; set; }
        public int? TimeId { get; set; }
        public DateTime? Timestamp { get; set; }
        public bool? IsDaytime { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal AvgValue { get; set; }
        public decimal? DayMinValue { get; set; }
        public decimal? DayMaxValue { get; set; }
        public decimal? DayAvgValue { get; set; }
        public decimal? NightMinValue { get; set; }
        public decimal? NightMaxValue { get; set; }
        public decimal? NightAvgValue { get; set; }
    }
}
