/*
 * Models one controllable output on a module: its identity, hardware and interface settings, the
 * values from its most recent state, and its links to rules, schedules, timers, triggers, rooms
 * and recipes. The constructor fills eight of the collections with empty lists. DosingRecipeParts,
 * RuleDevices, HeatmapDevices, RuleScriptProperties and ProgramDeviceSettings stay null until
 * assigned. SupportsAdaptiveLightDimming, IsDeleted and IsSharedInEffect read through Module, and
 * the last two also through Module.Container, without null checks. Those navigations must be
 * loaded before these methods are called, or a NullReferenceException is thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class Device : ApiEntity, INamedEntity
    {
        /// <summary>
        /// Only these eight collections start as empty lists, so code that adds to the other
        /// collection properties of a new Device must assign them first.
        /// </summary>
        public Device()
        {
            DeviceSchedules = new List<DeviceSchedule>();
            DeviceSensorTriggers = new List<DeviceSensorTrigger>();
            DeviceStates = new List<DeviceStateLong>();
            DeviceTimers = new List<DeviceTimer>();
            ManualTasks = new List<ManualTask>();
            Rooms = new List<Room>();
            OpenMotorControls = new List<MotorControl>();
            CloseMotorControls = new List<MotorControl>();
        }

        public int ModuleId { get; set; }

        public ParticleDevice ParticleDevice { get; set; }

        public DeviceType DeviceType { get; set; }

        public string Name { get; set; }

        public byte? DosingRatio { get; set; }

         public decimal? MaxGallonsPerHour { get; set; }

        public HeAndersonPumpHead? HeAndersonPumpHead { get; set; }

        public byte? HeAndersonDialPosition { get; set; }

        public int SortId { get; set; }

        public bool IsShared { get; set; }

        /// <summary>
        /// Pairs with the LastDeviceState navigation below; the Last* values that follow match
        /// DeviceStateLong's State, IsManual, Throttle, BacnetValue and Timestamp by name and type.
        /// </summary>
        public long? LastDeviceStateId { get; set; }

        public int? BacnetDeviceId { get; set; }
        public int? BacnetInterfaceId { get; set; }

        public bool? LastState { get; set; }

        public bool? LastIsManual { get; set; }

        public int? LastThrottle { get; set; }

        /// <summary>
        /// Data annotation that limits this value to 50 characters when the model is validated.
        /// </summary>
        [StringLength(50)]
        public string LastBacnetValue { get; set; }

        public DateTime? LastTimestamp { get; set; }

        public InterfaceType InterfaceType { get; set; }

        public byte? SliderStepSize { get; set; }

        public SolutionType SolutionType { get; set; }

        public decimal? Wattage { get; set; }

        public decimal? NutrientCostPerGallon { get; set; }

        public decimal? MinimumLightingVoltage { get; set; }

        public decimal? InactiveLightingVoltage { get; set; }

        public virtual ICollection<DosingRecipePart> DosingRecipeParts { get; set; }

        /// <summary>
        /// Drops parts that have a DeleteTimestamp, maps the rest to their recipes, then drops
        /// recipes that have a DeleteTimestamp. The query is lazy and runs again on each
        /// enumeration. It returns null, not an empty sequence, when DosingRecipeParts is null. A
        /// recipe linked through two live parts appears twice because nothing removes duplicates.
        /// </summary>
        public IEnumerable<DosingRecipe> DosingRecipes =>
            DosingRecipeParts?.Where(p => !p.DeleteTimestamp.HasValue).Select(p => p.DosingRecipe).Where(r => !r.DeleteTimestamp.HasValue);

        public virtual ICollection<MotorControl> OpenMotorControls { get; set; }

        public virtual ICollection<MotorControl> CloseMotorControls { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public virtual ICollection<DeviceSchedule> DeviceSchedules { get; set; }

        public virtual ICollection<DeviceSensorTrigger> DeviceSensorTriggers { get; set; }

        public virtual ICollection<DeviceStateLong> DeviceStates { get; set; }

        public virtual ICollection<DeviceTimer> DeviceTimers { get; set; }

        public virtual ICollection<ManualTask> ManualTasks { get; set; }

        public virtual ICollection<HeatmapDevice> HeatmapDevices { get; set; }

        public virtual ICollection<Room> Rooms { get; set; }

        public virtual Module Module { get; set; }

        public virtual DeviceStateLong LastDeviceState { get; set; }

        public virtual BacnetDevice BacnetDevice { get; set; }

        public virtual BacnetInterface BacnetInterface { get; set; }

        public virtual ICollection<RuleScriptProperty> RuleScriptProperties { get; set; }

        public virtual ICollection<SetpointPrograms.ProgramDeviceSetting> ProgramDeviceSettings { get; set; }

        /// <summary>
        /// The answer depends on Module.ProductType first and then, for some products, on this
        /// device's hardware channel or type. Any product type not listed returns false.
        /// </summary>
        public bool SupportsAdaptiveLightDimming()
        {
            switch (Module.ProductType)
            {
                case ProductType.RemoteLightRelay:
                case ProductType.LightingController002:
                case ProductType.LightingControllerTwoChannelExpansion:
                case ProductType.LightingControllerFourChannelExpansion:
                    return true;
                // For this controller only the AuxA and AuxB channels qualify, so a device on any
                // other ParticleDevice returns false.
                case ProductType.LightingControllerIluminar:
                    return ParticleDevice == ParticleDevice.AuxA || ParticleDevice == ParticleDevice.AuxB;
                case ProductType.EightChannelAnalogExpansionModule:
                case ProductType.RoomControllerAnalogOutputModule:
                    // Analog output modules accept plain Light along with the five horticultural
                    // lighting types.
                    if (DeviceType == DeviceType.Light
                    || DeviceType == DeviceType.GrowLight
                    || DeviceType == DeviceType.SupplementalLight
                    || DeviceType == DeviceType.SideLighting
                    || DeviceType == DeviceType.TopLighting
                    || DeviceType == DeviceType.InterLighting)
                    {
                        return true;
                    }
                    return false;
                case ProductType.BacnetGateway:
                case ProductType.BacnetMstp:
                    // BACnet products accept the same lighting types as the analog modules except
                    // plain Light. For example, a Light device on a BacnetGateway returns false.
                    if (DeviceType == DeviceType.GrowLight
                        || DeviceType == DeviceType.SupplementalLight
                        || DeviceType == DeviceType.SideLighting 
                        || DeviceType == DeviceType.TopLighting
                        || DeviceType == DeviceType.InterLighting)
                    {
                        return true;
                    }
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Deletion cascades downward: the device counts as deleted if it, its module or the
        /// module's container has a DeleteTimestamp. The checks short-circuit, so Module.Container
        /// is read only when neither the device nor the module is deleted.
        /// </summary>
        public bool IsDeleted()
        {
            return this.DeleteTimestamp.HasValue || this.Module.DeleteTimestamp.HasValue || this.Module.Container.DeleteTimestamp.HasValue;
        }

        /// <summary>
        /// Both flags must hold. For example, IsShared true on a container whose IsSharedController
        /// is false gives false.
        /// </summary>
        public bool IsSharedInEffect()
        {
            return IsShared && Module.Container.IsSharedController;
        }
    }
}
