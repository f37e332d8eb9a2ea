/*
 * One chart sample: a sensor id, its value and when it was taken.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ChartDataPoint
    {
        public Guid SensorId { get; set; }
        public decimal Value { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
