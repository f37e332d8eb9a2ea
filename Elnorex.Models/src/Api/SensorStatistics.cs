using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// A sensor's minimum, average and maximum reading of one day, overall and for its day and night parts.
    /// </summary>
    public class SensorStatistics
    {
        public Guid SensorId { get; set; }
        public string SensorName { get; set; }
        public Guid ModuleId { get; set; }
        public Operational.ParticleSensor ParticleSensor { get; set; }
        public DataPointMetric Metric { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public decimal Avg { get; set; }
        public decimal? DayMin { get; set; }
        public decimal? DayMax { get; set; }
        public decimal? DayAvg { get; set; }
        public decimal? NightMin { get; set; }
        public decimal? NightMax { get; set; }
        public decimal? NightAvg { get; set; }
    }
}
