/*
 * Lists report choices per sensor group. Each group has an enum id, a display name and options
 * that name a sensor type and, optionally, one specific sensor.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Reports
{
    public class SensorReportsAvailable
    {
        public SensorGroup SensorGroupId { get; set; }
        public string SensorGroupName { get; set; }
        public ICollection<SensorReportOptions> Reports { get; set; }
    }

    public class SensorReportOptions
    {
        public SensorType? SensorTypeId { get; set; }
        public string SensorTypeName { get; set; }
        public Guid? SensorId { get; set; }
        public string SensorName { get; set; }
    }
}
