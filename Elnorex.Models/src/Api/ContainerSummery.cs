/*
 * Builds a container, module and device-or-sensor tree, either from flat view rows that each hold
 * one device or one sensor, or from an operational Container graph. Each level keys its children
 * by Guid in a private dictionary, so merging the same module, device or sensor twice keeps only
 * the first copy. The public lists are rebuilt from those dictionaries on every read. A Generate
 * call on a view row yields a one-module summary that Append can fold into an accumulating
 * summary, and Append hands off to ModuleSummary.Append when the module is already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ContainerSummery
    {
        public Guid ContainerGuid { get; set; }
        public String ContainerName { get; set; }

        public bool IsShared { get; set; }
        public Int32 OrganizationId { get; set; }

        /// <summary>
        /// Guid-keyed store of modules; Append and Generate(Container) check it first, so each
        /// module Guid is held once.
        /// </summary>
        private readonly Dictionary<Guid, ModuleSummary> modules;

        /// <summary>
        /// ToList builds a new list on every get, so adding to or removing from the returned list
        /// does not change the summary.
        /// </summary>
        public List<ModuleSummary> Modules => modules.Values.ToList();

        /// <summary>
        /// The dictionary must exist before the Generate object initializers run: their nested
        /// collection initializers call Add on this readonly field rather than assigning it.
        /// </summary>
        public ContainerSummery()
        {
            modules = new Dictionary<Guid, ModuleSummary>();
        }

        /// <summary>
        /// Only the first module of the incoming summary is used, and its container fields are
        /// ignored. For example, folding rows for module A with device 1 and then module A with
        /// device 2 leaves one module A holding both devices. First throws
        /// InvalidOperationException if the incoming summary has no modules. A new module is stored
        /// as the incoming ModuleSummary object itself.
        /// </summary>
        public void Append(ContainerSummery summary)
        {
            var moduleSummary = summary.Modules.First();
            var moduleGuid = moduleSummary.ModuleGuid;

            if (!modules.ContainsKey(moduleGuid))
            {
                modules.Add(moduleGuid, summary.Modules.First());
                return;
            }

            modules[moduleGuid].Append(moduleSummary);
        }

        /// <summary>
        /// A single device row becomes a summary with one module holding one device, and IsShared
        /// is taken from the row.
        /// </summary>
        public static ContainerSummery Generate(ControllerModuleDevice_View view)
        {
            return new ContainerSummery
            {
                ContainerGuid = view.ContainerGuid,
                ContainerName = view.ContainerName,
                OrganizationId = view.OrganizationId,
                IsShared = view.IsShared,

                modules =
                {
                    { view.ModuleGuid, ModuleSummary.Generate(view) }
                }
            };
        }

        /// <summary>
        /// The sensor row supplies no IsShared value, so it stays false.
        /// </summary>
        public static ContainerSummery Generate(ControllerModuleSensor_View view)
        {
            return new ContainerSummery
            {
                ContainerGuid = view.ContainerGuid,
                ContainerName = view.ContainerName,
                OrganizationId = view.OrganizationId,

                modules =
                {
                    { view.ModuleGuid, ModuleSummary.Generate(view) }
                }
            };
        }

        /// <summary>
        /// Only Guid and Name are copied, so OrganizationId stays 0 and IsShared stays false.
        /// </summary>
        public static ContainerSummery Generate(Operational.Container view)
        {
            var summary = new ContainerSummery
            {
                ContainerGuid = view.Guid,
                ContainerName = view.Name,
            };

            // Modules with a DeleteTimestamp are skipped.
            foreach (var module in view.Modules.Where(x => !x.DeleteTimestamp.HasValue))
            {
                var moduleGuid = module.Guid;
                if (!summary.modules.ContainsKey(moduleGuid))
                {
                    summary.modules.Add(moduleGuid, ModuleSummary.Generate(module));
                } else
                {
                    // A repeated module Guid is merged through ModuleSummary.Append, which takes
                    // at most one sensor or device from the duplicate.
                    summary.modules[moduleGuid].Append(ModuleSummary.Generate(module));
                }
            }

            return summary;
        }

        public class ModuleSummary
        {
            public Guid ModuleGuid { get; set; }
            public String ModuleName { get; set; }

            public Int32 ProductInventoryId { get; set; }
            public String ProductName { get; set; }

            /// <summary>
            /// Keyed by Guid so that each device or sensor appears once per module.
            /// </summary>
            private readonly Dictionary<Guid, DeviceSummary> devices;
            private readonly Dictionary<Guid, SensorSummary> sensors;

            public List<DeviceSummary> Devices => devices.Values.ToList();
            public List<SensorSummary> Sensors => sensors.Values.ToList();

            public ModuleSummary()
            {
                devices = new Dictionary<Guid, DeviceSummary>();
                sensors = new Dictionary<Guid, SensorSummary>();
            }

            /// <summary>
            /// If the incoming summary has any sensor, only its first sensor is added when that
            /// Guid is new, and all of its devices are ignored. Otherwise its first device is added
            /// when new, and First throws InvalidOperationException if it has neither sensors nor
            /// devices. An entry already present under the same Guid is kept unchanged.
            /// </summary>
            public void Append(ModuleSummary summary)
            {
                if (summary.Sensors.Any())
                {
                    var sensorGuid = summary.Sensors.First().SensorGuid;

                    if (!sensors.ContainsKey(sensorGuid))
                    {
                        sensors.Add(sensorGuid, summary.Sensors.First());
                    }
                    return;
                }

                var deviceGuid = summary.Devices.First().DeviceGuid;
                if (!devices.ContainsKey(deviceGuid))
                {
                    devices.Add(deviceGuid, summary.Devices.First());
                }
            }

            public static ModuleSummary Generate(ControllerModuleDevice_View view)
            {
                return new ModuleSummary
                {
                    ModuleGuid = view.ModuleGuid,
                    ModuleName = view.ModuleName,

                    ProductInventoryId = view.ProductInventoryId,
                    ProductName = view.ProductName,

                    devices =
                    {
                        { view.DeviceGuid, DeviceSummary.Generate(view) }
                    }
                };
            }

            public static ModuleSummary Generate(ControllerModuleSensor_View view)
            {
                return new ModuleSummary
                {
                    ModuleGuid = view.ModuleGuid,
                    ModuleName = view.ModuleName,

                    ProductInventoryId = view.ProductInventoryId,
                    ProductName = view.ProductName,

                    sensors =
                    {
                        { view.SensorGuid, SensorSummary.Generate(view) }
                    }
                };
            }

            /// <summary>
            /// Unlike the view overloads, ProductName is left unset. Deleted sensors and devices
            /// are skipped, and Dictionary.Add throws ArgumentException if two remaining sensors,
            /// or two remaining devices, share a Guid.
            /// </summary>
            public static ModuleSummary Generate(Operational.Module input)
            {
                var summary = new ModuleSummary
                {
                    ModuleGuid = input.Guid,
                    ModuleName = input.Name,

                    ProductInventoryId = input.ProductInventoryId
                };

                foreach (var sensor in input.Sensors.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    summary.sensors.Add(sensor.Guid, SensorSummary.Generate(sensor));
                }

                foreach (var device in input.Devices.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    summary.devices.Add(device.Guid, DeviceSummary.Generate(device));
                }

                return summary;
            }
        }

        public class DeviceSummary
        {
            public Guid DeviceGuid { get; set; }
            public String DeviceName { get; set; }
            public Operational.ParticleDevice ParticleDevice { get; set; }
            public DeviceType DeviceType { get; set; }

            public bool IsShared { get; set; }

            /// <summary>
            /// Copies the device columns of a row; the same row also feeds ModuleSummary and
            /// ContainerSummery.Generate.
            /// </summary>
            public static DeviceSummary Generate(ControllerModuleDevice_View view)
            {
                return new DeviceSummary
                {
                    DeviceGuid = view.DeviceGuid,
                    DeviceName = view.DeviceName,
                    DeviceType = view.DeviceType,
                    ParticleDevice = view.ParticleDevice,
                    IsShared = view.IsShared
                };
            }

            public static DeviceSummary Generate(Operational.Device view)
            {
                return new DeviceSummary
                {
                    DeviceGuid = view.Guid,
                    DeviceName = view.Name,
                    DeviceType = view.DeviceType,
                    ParticleDevice = view.ParticleDevice,
                    IsShared = view.IsShared
                };
            }
        }

        public class SensorSummary
        {
            public Guid SensorGuid { get; set; }
            public String SensorName { get; set; }
            public Operational.ParticleSensor ParticleSensor { get; set; }

            public static SensorSummary Generate(ControllerModuleSensor_View view)
            {
                return new SensorSummary
                {
                    SensorGuid = view.SensorGuid,
                    SensorName = view.SensorName,
                    ParticleSensor = view.ParticleSensor
                };
            }

            /// <summary>
            /// Maps an operational Sensor to the same shape that a sensor view row produces.
            /// </summary>
            public static SensorSummary Generate(Operational.Sensor view)
            {
                return new SensorSummary
                {
                    SensorGuid = view.Guid,
                    SensorName = view.Name,
                    ParticleSensor = view.ParticleSensor
                };
            }
        }
    }
}
