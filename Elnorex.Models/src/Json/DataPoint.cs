/*
 * One sensor reading: which sensor, the metric and unit, the decimal value and when it was taken.
 */
using Elnorex.Models.Operational;
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Json
{
  public class DataPoint
  {
    public Guid SensorId { get; set; }
    public DataPointMetric Metric { get; set; }
    public UnitOfMeasure UnitOfMeasure { get; set; }
    public decimal Value { get; set; }
    public DateTime Timestamp { get; set; }
  }
}
