/*
 * Describes one module as a serializable model: identity, product type and subtype, sensors and
 * devices, aggregate parent and child links, visibility and offline-alert flags, and container
 * Guids. Container matches SerialNumber against its device IDs to pick its controller modules, and
 * reads ProductType, Devices and MotorControl from each entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;

namespace Elnorex.Services.CloudApi.Models
{
    public class ModuleResponse
    {
        public Guid Guid { get; set; }

        public ProductType ProductType { get; set; }

        public ProductSubtype ProductSubtype { get; set; }

        /// <summary>
        /// Name of the module
        /// </summary>
        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public string VendorProductName { get; set; }

        public IEnumerable<SensorResponse> Sensors { get; set; }

        public IEnumerable<DeviceResponse> Devices { get; set; }

        public IEnumerable<string> LinkedModules { get; set; }

        public GrowMedium? GrowMedium { get; set; }

        public SoilECType? SoilECType { get; set; }

        public MotorControlResponse MotorControl { get; set; }

        public Guid? AggregateModuleId { get; set; }

        public bool IsAggregate { get; set; }

        public IEnumerable<Guid> AvailableAggregateParentModules { get; set; }

        public IEnumerable<Guid> AvailableAggregateChildModules { get; set; }

        public bool IsHidden { get; set; }

        public bool IsHiddenFromConfigureModulesList { get; set; }

        public bool SupportsOfflineAlerts { get; set; }

        public bool EnableOfflineAlerts { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Raw byte codes, read as DeviceType values through GetAvailableDeviceTypes.
        /// </summary>
        public IEnumerable<byte> AvailableDeviceTypes { get; set; }
        public int SortId { get; set; }

        public bool IsMultiRoom { get; set; }
        public Guid? ContainerGuid { get; set; }
        public Guid? StandaloneContainerGuid { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public DeviceType[] GetAvailableDeviceTypes()
        {
            // Casts each byte straight to DeviceType, which keeps even a byte the enum does not
            // name. A null list gives an empty array, never null.
            return AvailableDeviceTypes?.Select(t => (DeviceType)t).ToArray() ?? new DeviceType[0];
        }
    }
}
