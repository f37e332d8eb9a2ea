/*
 * Turns an operational device and its schedule, sensor trigger and timer rules into the compact
 * Particle API models with short field names. The device-level overload keeps only rules whose
 * IsRuleActive returns true and passes each one to the matching rule overload with the same device
 * and isMultiDevice flag. Each rule overload gets the extra module devices and their throttles
 * from ApiModelFactory. It then builds the dosing amounts (mlpg) and throttle adjustments from the
 * recipe parts that are not deleted. Empty collections are set to null rather than sent as empty
 * lists.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using System.Collections.Generic;
using System.Linq;
using Device = Elnorex.Models.Operational.Device;
using DeviceSchedule = Elnorex.Models.Operational.DeviceSchedule;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;
using DeviceTimer = Elnorex.Models.Operational.DeviceTimer;
using ParticleDevice = Elnorex.Models.Api.ParticleDevice;

namespace Elnorex.Services.ObjectMapping
{
    public class ParticleApiModelFactory
    {
        /// <summary>
        /// Every child rule is mapped against this same device, so the throttle and
        /// additional-device logic in the overloads is always judged relative to it.
        /// </summary>
        public static ParticleDevice CreateFromEntity(Device device, bool isMultiDevice)
        {
            // Rules failing IsRuleActive are dropped before mapping, so they never reach the API
            // model at all.
            List<ParticleDeviceSchedule> schedules = device.DeviceSchedules.Where(s => s.IsRuleActive()).Select(s => CreateFromEntity(s, isMultiDevice, device)).ToList();
            List<ParticleDeviceSensorTrigger> triggers = device.DeviceSensorTriggers.Where(t => t.IsRuleActive()).Select(t => CreateFromEntity(t, isMultiDevice, device)).ToList();
            List<ParticleDeviceTimer> timers = device.DeviceTimers.Where(t => t.IsRuleActive()).Select(t => CreateFromEntity(t, isMultiDevice, device)).ToList();

            // A device with no active rules of a kind gets null for that list instead of an empty
            // one.
            return new ParticleDevice()
            {
                id = (int)device.ParticleDevice,
                dt = device.DeviceType,
                dr = device.DosingRatio,
                gph = device.MaxGallonsPerHour,
                s = schedules.Any() ? schedules : null,
                st = triggers.Any() ? triggers : null,
                t = timers.Any() ? timers : null
            };
        }

        public static ParticleDeviceSchedule CreateFromEntity(DeviceSchedule schedule, bool isMultiDevice, Device device)
        {
            // The additional devices and their throttles come back as a pair, the throttles
            // through the out parameter, and both feed the dosing calculation below.
            var additionalDevices = ApiModelFactory.GetAdditionalMultiDeviceModuleDevices(device.ModuleId, isMultiDevice, schedule.Device, device.ParticleDevice, schedule.RuleDevices, out var additionalThrottle);

            // Throttle is sent only when the rule's own device is this device and a throttle is
            // set; otherwise -1. Example: device Id 5, DeviceId 5, Throttle 80 gives 80; DeviceId
            // null becomes 0, so it gives -1.
            int throttle = device.Id == (schedule.DeviceId ?? 0) && schedule.Throttle.HasValue ? schedule.Throttle.Value : -1;

            // Parts with a DeleteTimestamp are excluded; a rule without a dosing recipe yields
            // null here, which is passed on as is.
            var dosingRecipeParts = schedule.DosingRecipe?.DosingRecipeParts.Where(p => !p.DeleteTimestamp.HasValue).ToArray();
            // Besides mlpg, this call fills throttleAdjustment, which becomes the am field.
            var mlpg = ApiModelFactory.GetDosingRecipeParts(device, dosingRecipeParts, additionalDevices, additionalThrottle, out var throttleAdjustment);

            // Times are sent as whole seconds from midnight, with fractions truncated by the int
            // cast; a 06:30 start becomes 23400.
            return new ParticleDeviceSchedule()
            {
                d = (int)schedule.DaysOfWeek,
                s = (int)schedule.StartTime.TotalSeconds,
                e = (int)schedule.EndTime.TotalSeconds,
                t = throttle,
                mlpg = mlpg,
                tfi = schedule.ThrottleFadeIn,
                tfo = schedule.ThrottleFadeOut,
                ad = additionalDevices.Any() ? additionalDevices.Select(d => (int)d) : null,
                at = additionalThrottle.Any() ? additionalThrottle : null,
                am = throttleAdjustment.Any() ? throttleAdjustment : null
            };
        }

        public static ParticleDeviceSensorTrigger CreateFromEntity(DeviceSensorTrigger sensorTrigger, bool isMultiDevice, Device device)
        {
            // Follows the same sequence as the schedule overload: additional devices first, then
            // recipe parts, throttle and dosing amounts.
            var additionalDevices = ApiModelFactory.GetAdditionalMultiDeviceModuleDevices(device.ModuleId, isMultiDevice, sensorTrigger.Device, device.ParticleDevice, sensorTrigger.RuleDevices, out var additionalThrottle);

            var dosingRecipeParts = sensorTrigger.DosingRecipe?.DosingRecipeParts.Where(p => !p.DeleteTimestamp.HasValue).ToArray();
            // Same rule as for schedules: -1 unless the trigger's own device is this device and
            // has a throttle.
            int throttle = device.Id == (sensorTrigger.DeviceId ?? 0) && sensorTrigger.Throttle.HasValue ? sensorTrigger.Throttle.Value : -1;
            var mlpg = ApiModelFactory.GetDosingRecipeParts(device, dosingRecipeParts, additionalDevices, additionalThrottle, out var throttleAdjustment);

            // Optional durations and times become null when unset. io is either true or null, so a
            // false override is never sent as false.
            return new ParticleDeviceSensorTrigger()
            {
                smsn = sensorTrigger.Sensor.Module.SerialNumber,
                s = (int)sensorTrigger.Sensor.ParticleSensor,
                o = (int)sensorTrigger.DayNightOption,
                c = (int)sensorTrigger.ComparisonType,
                v = sensorTrigger.Value,
                md = (int?)sensorTrigger.MinimumDuration?.TotalSeconds,
                r = sensorTrigger.ResetThreshold,
                minrd = (int?)sensorTrigger.MinRunDuration?.TotalSeconds,
                mrd = (int?)sensorTrigger.MaxRunDuration?.TotalSeconds,
                mrdf = sensorTrigger.MaxRunForceOff,
                st = (int?)sensorTrigger.StartTime?.TotalSeconds,
                et = (int?)sensorTrigger.EndTime?.TotalSeconds,
                io = sensorTrigger.IsOverride ? (bool?)true : null,
                t = throttle,
                mlpg = mlpg,
                ad = additionalDevices.Any() ? additionalDevices.Select(d => (int)d) : null,
                at = additionalThrottle.Any() ? additionalThrottle : null,
                am = throttleAdjustment.Any() ? throttleAdjustment : null
            };
        }

        public static ParticleDeviceTimer CreateFromEntity(DeviceTimer timer, bool isMultiDevice, Device device)
        {
            var additionalDevices = ApiModelFactory.GetAdditionalMultiDeviceModuleDevices(device.ModuleId, isMultiDevice, timer.Device, device.ParticleDevice, timer.RuleDevices, out var additionalThrottle);

            // Same throttle rule as the other rule types.
            int throttle = device.Id == (timer.DeviceId ?? 0) && timer.Throttle.HasValue ? timer.Throttle.Value : -1;
            var dosingRecipeParts = timer.DosingRecipe?.DosingRecipeParts.Where(p => !p.DeleteTimestamp.HasValue).ToArray();
            var mlpg = ApiModelFactory.GetDosingRecipeParts(device, dosingRecipeParts, additionalDevices, additionalThrottle, out var throttleAdjustment);

            // Frequency and duration are truncated to whole seconds. s is the timer's start
            // timestamp converted to a Unix timestamp by DateTimeProvider.
            return new ParticleDeviceTimer()
            {
                o = timer.DayNightOption,
                s = DateTimeProvider.GetUnixTimestamp(timer.StartTimestamp),
                st = (int?)timer.StartTime?.TotalSeconds,
                et = (int?)timer.EndTime?.TotalSeconds,
                f = (int)timer.Frequency.TotalSeconds,
                d = (int)timer.Duration.TotalSeconds,
                t = throttle,
                mlpg = mlpg,
                ad = additionalDevices.Any() ? additionalDevices.Select(d => (int)d) : null,
                at = additionalThrottle.Any() ? additionalThrottle : null,
                am = throttleAdjustment.Any() ? throttleAdjustment : null
            };
        }
    }
}
