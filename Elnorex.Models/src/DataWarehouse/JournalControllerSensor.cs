using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.DataWarehouse
{
    /// <summary>
    /// A sensor of a controller's module, as the journal lists it.
    /// </summary>
    public class JournalControllerSensor
    {
        public Guid ControllerId { get; set; }
        public string ControllerName { get; set; }
        public Guid ModuleId { get; set; }
        public string ModuleName { get; set; }
        public Guid SensorId { get; set; }
        public string SensorName { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public DataPointMetric? Metric { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
    }

    /// <summary>
    /// A device of a controller's module, as the journal lists it.
    /// </summary>
    public class JournalControllerDevice
    {
        public Guid ControllerId { get; set; }
        public string ControllerName { get; set; }
        public Guid ModuleId { get; set; }
        public string ModuleName { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
    }
}
