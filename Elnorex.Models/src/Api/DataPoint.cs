/*
 * Holds one sensor reading, and describes each data point metric together with the units of
 * measure it may be reported in.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class DataPoint
    {
        /// <summary>
        /// Fixed marker values exposed for callers to compare readings against. DataPoint itself
        /// never checks Value against them.
        /// </summary>
        public const decimal InvalidTempValue = 999;
        public const decimal InvalidWindValue = -9990;

        [Required]
        public Guid SensorId { get; set; }
        /// <summary>
        /// Metric, UnitOfMeasure and Value may all be null. Only SensorId and Timestamp are marked
        /// required.
        /// </summary>
        public DataPointMetric? Metric { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public decimal? Value { get; set; }
        [Required]
        public DateTime Timestamp { get; set; }
    }

    public class DataPointMetricDetails : EnumDetails
    {
        /// <summary>
        /// Passes the metric's numeric value, name and description to EnumDetails. The available
        /// units are read once, at construction, and the get-only property cannot be reassigned
        /// afterwards.
        /// </summary>
        public DataPointMetricDetails(DataPointMetric dataPointMetric, int sortId = 0)
            : base((int)dataPointMetric, dataPointMetric.ToString(), dataPointMetric.ToDescription(), sortId)
        {
            AvailableUnitOfMeasures = dataPointMetric.GetUnitOfMeasures();
        }

        public IEnumerable<UnitOfMeasure> AvailableUnitOfMeasures { get; }
    }
}
