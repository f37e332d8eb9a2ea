/*
 * Full module view that extends the slim response. It adds serial number, linked modules, grouping
 * and aggregation details, motor control, display settings and the device types available for the
 * module.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ModuleResponse : ModuleSlimResponse
    {
        public Guid? ContainerGuid { get; set; }

        [Required, StringLength(100)]
        public string SerialNumber { get; set; }

        [Required]
        public IEnumerable<string> LinkedModules { get; set; }

        /// <summary>
        /// The new keyword hides the base slim lists. Code holding this object as
        /// ModuleSlimResponse reads the base properties, which are separate and are not filled by
        /// setting these.
        /// </summary>
        [Required]
        public new IEnumerable<SensorResponse> Sensors { get; set; }

        /// <summary>
        /// Hides the base Devices list in the same way as Sensors above.
        /// </summary>
        [Required]
        public new IEnumerable<DeviceResponse> Devices { get; set; }

        /// <summary>
        /// Non-nullable here, although the request model allows a null grow medium.
        /// </summary>
        [Required]
        public GrowMedium GrowMedium { get; set; }
        public Guid? ModuleGroupId { get; set; }
        public MotorControlResponse MotorControl { get; set; }
        public Guid? AggregateModuleId { get; set; }
        public bool IsAggregate { get; set; }
        public IEnumerable<Guid> AvailableAggregateParentModules { get; set; }
        public IEnumerable<Guid> AvailableAggregateChildModules { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// Computed from ProductType on every read and has no setter, so it always follows the
        /// current ProductType.
        /// </summary>
        public bool IsHiddenFromConfigureModulesList => ProductType.IsHiddenFromConfigureModulesList();
        public bool SupportsOfflineAlerts { get; set; }
        public bool EnableOfflineAlerts { get; set; }
        public bool AllowsAggregation { get; set; }
        public SoilECType SoilECType { get; set; }

        [Required]
        public IEnumerable<byte> AvailableDeviceTypes { get; set; }

        public string GroupName { get; set; }
        public string VendorProductName { get; set; }
        public int SortId { get; set; }
        public short? FlowRatePulsesPerGallon { get; set; }

        public bool IsMultiRoom { get; set; }
        public Guid? ThermostatSourceSensorId { get; set; }
        public int DisplayUnitId { get; set; }

        public Guid? StandaloneContainerGuid { get; set; }
    }
}
