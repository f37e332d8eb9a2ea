using Elnorex.Models.Operational;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services.ObjectMapping
{
    public class RuleDevice
    {
        public Device Device { get; }
        public byte Throttle { get; }
        public string BacnetValue { get; }
        public bool IsDeviceOverride { get; }
        public decimal? SetpointOffset { get; set; }
        public SetpointVariables? SetpointOption { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public RuleDevice(Device device, byte throttle, string bacnetValue, bool isDeviceOverride, SetpointVariables? setpointOption, UnitOfMeasure? uom)
        {
            Device = device;
            Throttle = throttle;
            BacnetValue = bacnetValue;
            IsDeviceOverride = isDeviceOverride;
            SetpointOption = setpointOption;
            UnitOfMeasure = uom;
        }
    }

    public class RuleDeviceFactory
    {
        public static IEnumerable<RuleDevice> GetRuleDevices(Module module, DeviceSchedule schedule)
        {
            return getRuleDevices(module, schedule.Device, schedule.Throttle, schedule.BacnetValue, false, schedule.DeviceSetpointOption, schedule.DeviceSetPointOffset, schedule.RuleDevices);
        }

        public static IEnumerable<RuleDevice> GetRuleDevices(Module module, DeviceSensorTrigger sensorTrigger)
        {
            return getRuleDevices(module, sensorTrigger.Device, sensorTrigger.Throttle, sensorTrigger.BacnetValue, false, SetpointVariables.SetpointValue, null, sensorTrigger.RuleDevices);
        }

        public static IEnumerable<RuleDevice> GetRuleDevices(Module module, DeviceTimer timer)
        {
            return getRuleDevices(module, timer.Device, timer.Throttle, timer.BacnetValue, false, SetpointVariables.SetpointValue, null, timer.RuleDevices);
        }

        public static IEnumerable<RuleDevice> GetRuleDevices(Module module, ManualTask manualTask)
        {
            return getRuleDevices(module, manualTask.Device, manualTask.Throttle, manualTask.BacnetValue, manualTask.IsDeviceOverride, SetpointVariables.SetpointValue, null, manualTask.RuleDevices);
        }

        /// <summary>
        /// Apparently the expected behavior is that if the truck to be dispatched is adding a reservoir
        /// that is stored in the van/trailer, the pro will input that same container/reservoir when 
        /// programming rules. What we're sending to the controller is the dosing recipe ID. However,
        /// if the container is stored in the truck's box or reservoir, you need to input the reservoir the 
        /// truck will fill from, which means we need to check the dosing recipe for containers in the reservoir 
        /// to find out if there is an additive in the reservoir for that module. If so, we must send that id
        /// for the controller to correctly report the current volume level of that container when it sends 
        /// container level events.
        /// </summary>
        public static int? GetDosingRecipeIdForRule(Module module, RuleGroup ruleGroup, DosingRecipe dosingRecipe)
        {
            if (dosingRecipe == null) return null;

            var truckIsSourceOfContainer = ruleGroup.ContainerId != dosingRecipe.ContainerId;
            var moduleIsVan = module.SerialNumber == module.Container.DeviceId;
            var moduleIsStoringContainer = module.ContainerId == dosingRecipe.ContainerId;

            if (truckIsSourceOfContainer && moduleIsVan && moduleIsStoringContainer)
            {
                return dosingRecipe.Id;
            }
            else if (!truckIsSourceOfContainer && dosingRecipe.DosingRecipeParts.Any(p => !p.DeleteTimestamp.HasValue && p.Device.ModuleId == module.Id))
            {
                return dosingRecipe.Id;
            }

            return null;
        }

        private static bool deviceShouldBeIncluded(Module module, Device device)
        {
            if (device == null) return false;
            if (device.IsDeleted()) return false;
            return device.ModuleId == module.Id;
        }

        private static IEnumerable<RuleDevice> getRuleDevices(Module module, Device primaryDevice, byte? primaryThrottle, string primaryBacnetValue, bool primaryIsDeviceOverride, SetpointVariables? primarySetpointOption, decimal? primarySetpointOffset, IEnumerable<Elnorex.Models.Operational.RuleDevice> ruleDevices)
        {
            var additionalDevices = new List<RuleDevice>();
            if (deviceShouldBeIncluded(module, primaryDevice))
            {
                var ruleDevice = new RuleDevice(primaryDevice, primaryThrottle ?? 100, primaryBacnetValue, primaryIsDeviceOverride, primarySetpointOption, primaryDevice.BacnetDevice?.UnitOfMeasure);
                ruleDevice.SetpointOffset = primarySetpointOffset;
                additionalDevices.Add(ruleDevice);
            }

            foreach (var rd in ruleDevices.Where(rd => deviceShouldBeIncluded(module, rd.Device) && !rd.DeleteTimestamp.HasValue))
            {
                var ruleDevice = new RuleDevice(rd.Device, rd.Throttle ?? 100, rd.BacnetValue, rd.IsDeviceOverride, rd.SetPointOptions, rd.Device.BacnetDevice?.UnitOfMeasure);
                ruleDevice.SetpointOffset = rd.SetPointOffset;
                additionalDevices.Add(ruleDevice);
            }

            return additionalDevices.ToArray();
        }
    }
}
