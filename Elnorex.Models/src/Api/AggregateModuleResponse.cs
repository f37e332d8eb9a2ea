using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class AggregateModuleResponse
    {
        public ModuleResponse AggregateModule { get; set; }

        public IEnumerable<AggregateSensor> AggregateSensors { get; set; }
    }

    /// <summary>
    /// A sensor of an aggregate module and the sensor of another module whose readings it takes.
    /// </summary>
    public class AggregateSensor
    {
        public Guid Id { get; set; }
        public Guid ModuleId { get; set; }
        public Guid SensorId { get; set; }
        public string SensorSerialNumber { get; set; }
        public Guid AggregateFromModuleId { get; set; }
        public Guid AggregateFromSensorId { get; set; }
        public string AggregateFromSensorSerialNumber { get; set; }
    }
}
