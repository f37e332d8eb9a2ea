/*
 * One aggregated statistics row: a metric and its unit, the room, controller, module, sensor and
 * device it belongs to, and the minimum, maximum, average, sum and count for a timestamp. All
 * Guid, decimal, int, bool and DateTime fields are nullable, so absent values stay null rather
 * than zero. A daytime flag and a previous-period flag travel with each row.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Reports
{
    public class ReportDataStatistics
    {
        public DateTime? Timestamp { get; set; }
        public bool? IsDaytime { get; set; }

        public DataPointMetric DataPointMetric { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }

        public Guid? RoomId { get; set; }
        public string RoomName { get; set; }
        public Guid? ControllerId { get; set; }
        public string ControllerName { get; set; }
        public Guid? ModuleId { get; set; }
        public string ModuleName { get; set; }
        public Guid? SensorId { get; set; }
        public string SensorName { get; set; }
        public Guid? DeviceId { get; set; }
        public string DeviceName { get; set; }

        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public decimal? AvgValue { get; set; }
        public decimal? SumValue { get; set; }
        public int? Count { get; set; }

        public bool? IsPrevPeriod { get; set; }
    }

    
}
