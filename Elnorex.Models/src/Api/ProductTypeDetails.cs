/*
 * Flattens the capabilities of one ProductType enum value into plain properties for an API
 * response. The filling constructor asks one extension method on the enum per property. Only its
 * two boolean arguments let the same product type yield different flags; every other extra
 * argument is fixed to a None, Default or false value. The parameterless constructor leaves every
 * property at its default.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ProductTypeDetails
    {
        public Int32 Id { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Boolean AllowsManualThrottling { get; set; }
        public Boolean AllowsRuleThrottling { get; set; }
        public Boolean AllowsProportionalControl { get; set; }
        public Boolean AllowsAggregation { get; set; }
        public Boolean HasMotorControlDevices { get; set; }
        public Boolean HasSensors { get; set; }
        public Boolean IsFixedDevice { get; set; }
        public Boolean IsLightingController { get; set; }
        public Boolean IsIrrigationControllerWithEc5 { get; set; }
        public Boolean IsMultiDevice { get; set; }
        public Boolean IsSingleDevice { get; set; }
        public Boolean IsNutrientModule { get; set; }
        public Boolean IsHiddenFromConfigureModulesList { get; set; }
        public TimeSpan StaleReadingThreshold { get; set; }
        public Boolean SupportsDayRangeSettings { get; set; }
        public Boolean SupportsLedSettings { get; set; }
        public Boolean SupportsOfflineAlerts { get; set; }

        public ProductTypeDetails() { }

        public ProductTypeDetails(ProductType productType, Boolean inlineDosingEnabled, Boolean supportsMotorControlPositioning)
        {
            Id = (Byte)productType;
            Name = productType.ToString();
            Description = productType.ToDescription();
            // With DeviceType.None, no specific device type feeds in, so
            // supportsMotorControlPositioning is the only caller input that changes this flag.
            AllowsManualThrottling = productType.AllowsManualThrottling(DeviceType.None, supportsMotorControlPositioning);
            // The first argument is fixed to false, and device and interface are fixed to None and
            // Default, so only supportsMotorControlPositioning varies this result between calls.
            AllowsRuleThrottling = productType.AllowsRuleThrottling(false, supportsMotorControlPositioning, DeviceType.None, InterfaceType.Default);
            AllowsProportionalControl = productType.AllowsProportionalControl(supportsMotorControlPositioning);
            AllowsAggregation = productType.AllowsAggregation();
            HasMotorControlDevices = productType.HasMotorControlDevices();
            HasSensors = productType.HasSensors();
            // inlineDosingEnabled is the only caller input for this flag, because the device
            // argument is fixed to ParticleDevice.None.
            IsFixedDevice = productType.IsFixedDevice(inlineDosingEnabled, Operational.ParticleDevice.None);
            IsLightingController = productType.IsLightingController();
            IsIrrigationControllerWithEc5 = productType.IsIrrigationControllerWithEc5();
            IsMultiDevice = productType.IsMultiDevice();
            IsSingleDevice = productType.IsSingleDevice();
            IsNutrientModule = productType.IsNutrientModule();
            IsHiddenFromConfigureModulesList = productType.IsHiddenFromConfigureModulesList();
            // The threshold is read as seconds. For example, 900 gives a TimeSpan of 15 minutes,
            // because TimeSpan(0, 0, s) carries seconds beyond 59 into minutes and hours.
            StaleReadingThreshold = new TimeSpan(0, 0, productType.GetStaleReadingThreshold());
            SupportsDayRangeSettings = productType.SupportsDayRangeSettings();
            SupportsLedSettings = productType.SupportsLedSettings();
            SupportsOfflineAlerts = productType.SupportsOfflineAlerts();
        }
    }
}
