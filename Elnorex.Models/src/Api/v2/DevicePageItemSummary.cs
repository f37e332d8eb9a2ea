/*
 * Flat record describing one device as a list item. It holds the device's type and labels, its
 * last reported state, BACnet details, dosing settings, its controller and module, and its
 * capability flags. It has no logic; every value is assigned by whatever code builds the list.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using Newtonsoft.Json;

namespace Elnorex.Models.Api.v2
{
    public class DevicePageItemSummary
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public DeviceType DeviceType { get; set; }

        public long? LastDeviceStateId { get; set; }

        public int? BacnetDeviceId { get; set; }

        public int? BacnetInterfaceId { get; set; }
        public bool? LastState { get; set; }
        public bool? LastIsManual { get; set; }
        public int? LastThrottle { get; set; }
        public string LastBacnetValue { get; set; }

        public string DeviceTypeLabel { get; set; }

        public Operational.ParticleDevice ParticleDevice { get; set; }

        public byte? DosingRatio { get; set; }
        public decimal? MaxGallonsPerHour { get; set; }
        public HeAndersonPumpHead? HeAndersonPumpHead { get; set; }
        public byte? HeAndersonDialPosition { get; set; }
        public bool IsShared { get; set; }
        public string ControllerSerialNumber { get; set; }
        public bool AllowsManualThrottling { get; set; }
        public bool AllowsRuleThrottling { get; set; }
        public bool AllowsProportionalControl { get; set; }
        public DataPointMetric? DataPointMetric { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public UnitOfMeasure? ConvertedUnitOfMeasure { get; set; }
        public string BacnetValueSuffix { get; set; }

        public IEnumerable<byte> AvailableDeviceTypes { get; set; }

        public InterfaceType InterfaceType { get; set; }
        public string BacnetInterfaceOptions { get; set; }
        public SolutionType SolutionType { get; set; }
        public ProductType ProductType { get; set; }
        public string BacnetStates { get; set; }
        public string BacnetDeviceName { get; set; }
        public Guid? ModuleId { get; set; }
        public string ModuleSerialNumber { get; set; }
        public string ModuleGroupName { get; set; }
        /// <summary>
        /// With Newtonsoft.Json, ModuleSortId, DeviceId and DeviceSortId are left out of serialized
        /// output, while SortId is still written.
        /// </summary>
        [JsonIgnore]
        public int ModuleSortId { get; set; }
        [JsonIgnore]
        public int DeviceId { get; set; }
        [JsonIgnore]
        public int DeviceSortId { get; set; }
        public int SortId { get; set; }
        public bool IsReadOnly { get; set; }

        public bool IsLight { get; set; }

    }
}
