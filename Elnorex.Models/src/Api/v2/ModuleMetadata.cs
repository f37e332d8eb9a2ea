/*
 * Describes a named selection of sensors and devices, plus an aggregate variant that also carries
 * a module id and a controller id. Both lists start empty. AppendSensor builds a SensorDetails
 * from its three arguments and adds it without checking for duplicates, so appending the same id
 * twice gives two entries.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
namespace Elnorex.Models.Api.v2
{
    public class ModuleGroupSelection
    {
        public ModuleGroupSelection()
        {
            Sensors = new List<SensorDetails>();
            Devices = new List<DeviceDetails>();
        }
        public string Name { get; set; }
        public List<SensorDetails> Sensors { get; set; }
        public List<DeviceDetails> Devices { get; set; }
        public void AppendSensor(Guid sensorId, string sensorName, SensorType sensorType)
        {
            Sensors.Add(new SensorDetails
            {
                Id = sensorId,
                Name = sensorName,
                SensorType = sensorType
            });
        }
    }
    /// <summary>
    /// Inherits the name, both lists and AppendSensor, and adds an aggregate flag and the two ids.
    /// </summary>
    public class ModuleAggregateSelection : ModuleGroupSelection
    {
        public bool IsAggregate { get; set; }
        public Guid ModuleId { get; set; }
        public Guid ControllerId { get; set; }
    }
    public class SensorDetails
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public SensorType SensorType { get; set; }
    }
    public class DeviceDetails
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DeviceType DeviceType { get; set; }
    }
}
