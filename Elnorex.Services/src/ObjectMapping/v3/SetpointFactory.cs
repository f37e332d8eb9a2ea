/*
 * Serialises memory setpoints for schedules, timers and sensor triggers into FlatBuffers tables,
 * each carrying a vector of rule-device tables. Each builder first builds the rule-device tables
 * and the vector, then the parent table. Most fields prefer the setpoint's own value; when that is
 * null they take the device object's value, and otherwise 0. TimeSpans are written as whole
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.FlatBuffers;
using Elnorex.Models.FlatBuffers.v3.Module;
using Elnorex.Models.Operational;
using Elnorex.Models.Operational.Setpoint;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;

namespace Elnorex.Services.ObjectMapping.v3
{
    public static class SetpointFactory
    {
        /// <summary>
        /// The setpoint's own StartTime and EndTime are always used here. Only the recipe and the
        /// fades fall back to the schedule.
        /// </summary>
        public static Offset<fbScheduleSetpoint> CreateSchedule(FlatBufferBuilder builder,
            MemoryScheduleSetpoint setpoint, DeviceSchedule schedule,
            IEnumerable<MemoryRuleDeviceSetpoint> ruleDevices)
        {
            // ToArray builds every rule-device table before anything else. The vector is an
            // argument, so it is also finished before the parent table starts. FlatBuffers needs
            // child objects to be complete before their parent table begins.
            var ruleDeviceOffsets = ruleDevices.Select(x => Create(builder, x)).ToArray();
            return fbScheduleSetpoint.CreatefbScheduleSetpoint(builder,
                DateTimeProvider.GetUnixTimestamp(setpoint.SetpointStartTime),
                DateTimeProvider.GetUnixTimestamp(setpoint.SetpointEndTime),
                (fbSetpointTransitionType) (setpoint.TransitionType.HasValue ? (int) setpoint.TransitionType.Value : 0),
                (int) setpoint.StartTime.TotalSeconds,
                (int) setpoint.EndTime.TotalSeconds,
                setpoint.DosingRecipeId ?? schedule.DosingRecipeId.GetValueOrDefault(),
                (fbDayOfWeek)setpoint.DaysOfWeek,
                setpoint.ThrottleFadeIn ?? schedule.ThrottleFadeIn.GetValueOrDefault(),
                setpoint.ThrottleFadeOut ?? schedule.ThrottleFadeOut.GetValueOrDefault(),
                fbScheduleSetpoint.CreateRuleDevicesVector(builder, ruleDeviceOffsets));
        }

        /// <summary>
        /// Start, end and sync times fall back to the timer's values when the setpoint leaves them
        /// null. Frequency and duration always come from the setpoint.
        /// </summary>
        public static Offset<fbTimerSetpoint> CreateTimer(FlatBufferBuilder builder, MemoryTimerSetpoint setpoint,
            DeviceTimer timer, IEnumerable<MemoryRuleDeviceSetpoint> ruleDevices)
        {
            var ruleDeviceOffsets = ruleDevices.Select(x => Create(builder, x)).ToArray();
            return fbTimerSetpoint.CreatefbTimerSetpoint(builder,
                DateTimeProvider.GetUnixTimestamp(setpoint.SetpointStartTime),
                DateTimeProvider.GetUnixTimestamp(setpoint.SetpointEndTime),
                0,
                setpoint.StartTime.HasValue ? (int) setpoint.StartTime.Value.TotalSeconds : (int) timer.StartTime.GetValueOrDefault().TotalSeconds,
                setpoint.EndTime.HasValue ? (int) setpoint.EndTime.Value.TotalSeconds : (int) timer.EndTime.GetValueOrDefault().TotalSeconds,
                setpoint.DosingRecipeId ?? timer.DosingRecipeId.GetValueOrDefault(),
                DateTimeProvider.GetUnixTimestamp(setpoint.StartTimestamp),
                (int) setpoint.Frequency.TotalSeconds,
                (int) setpoint.Duration.TotalSeconds,
                setpoint.SyncTime.HasValue ? (int) setpoint.SyncTime.Value.TotalSeconds : (int) timer.SyncTime.GetValueOrDefault().TotalSeconds,
                fbTimerSetpoint.CreateRuleDevicesVector(builder, ruleDeviceOffsets));
        }

        /// <summary>
        /// Every optional duration uses the same fallback chain: setpoint value, then trigger
        /// value, then 0 seconds. Here the rule devices come from plain RuleDevice objects rather
        /// than memory setpoints.
        /// </summary>
        public static Offset<fbSensorTriggerSetpoint> CreateTrigger(FlatBufferBuilder builder,
            MemorySensorTriggerSetpoint setpoint, DeviceSensorTrigger sensorTrigger, IEnumerable<RuleDevice> ruleDevices)
        {
            var ruleDeviceOffsets = ruleDevices.Select(x =>  Create(builder, x)).ToArray();
            return fbSensorTriggerSetpoint.CreatefbSensorTriggerSetpoint(builder,
                DateTimeProvider.GetUnixTimestamp(setpoint.SetpointStartTime),
                DateTimeProvider.GetUnixTimestamp(setpoint.SetpointEndTime),
                (fbSetpointTransitionType) (setpoint.TransitionType.HasValue ? (int) setpoint.TransitionType.Value : 0),
                setpoint.StartTime.HasValue ? (int) setpoint.StartTime.Value.TotalSeconds : (int) sensorTrigger.StartTime.GetValueOrDefault().TotalSeconds,
                setpoint.EndTime.HasValue ? (int) setpoint.EndTime.Value.TotalSeconds : (int) sensorTrigger.EndTime.GetValueOrDefault().TotalSeconds,
                setpoint.DosingRecipeId ?? sensorTrigger.DosingRecipeId.GetValueOrDefault(),
                (float) setpoint.Value,
                (float) setpoint.ResetThreshold,
                setpoint.MinimumDuration != null
                    ? (int) setpoint.MinimumDuration.Value.TotalSeconds
                    : (int) sensorTrigger.MinimumDuration.GetValueOrDefault().TotalSeconds,
                setpoint.MinRunDuration != null 
                    ? (int) setpoint.MinRunDuration.Value.TotalSeconds
                    : (int) sensorTrigger.MinRunDuration.GetValueOrDefault().TotalSeconds,
                setpoint.MaxRunDuration != null 
                    ? (int) setpoint.MaxRunDuration.Value.TotalSeconds
                    : (int) sensorTrigger.MaxRunDuration.GetValueOrDefault().TotalSeconds,
                setpoint.Frequency != null 
                    ? (int) setpoint.Frequency.Value.TotalSeconds
                    : (int) sensorTrigger.Frequency.GetValueOrDefault().TotalSeconds,
                setpoint.Duration != null 
                    ? (int) setpoint.Duration.Value.TotalSeconds
                    : (int) sensorTrigger.Duration.GetValueOrDefault().TotalSeconds,
                setpoint.PropControlStartingThrottle ?? sensorTrigger.PropControlStartingThrottle.GetValueOrDefault(),
                setpoint.PropControlRefreshRate != null 
                    ? (int) setpoint.PropControlRefreshRate.Value.TotalSeconds
                    : (int) sensorTrigger.PropControlRefreshRate.GetValueOrDefault().TotalSeconds,
                fbSensorTriggerSetpoint.CreateRuleDevicesVector(builder, ruleDeviceOffsets));
        }

        /// <summary>
        /// Each overload writes the device's ParticleDevice as a FlatBuffers enum, the throttle (0
        /// when null), and the BACnet value.
        /// </summary>
        private static Offset<fbRuleDevice> Create(FlatBufferBuilder builder, Elnorex.Models.Operational.RuleDevice ruleDevice)
        {
            var device = ruleDevice.Device;
            return fbRuleDevice.CreatefbRuleDevice(builder, 
                (fbParticleDevice) (int) (byte) device.ParticleDevice,
                ruleDevice.Throttle.GetValueOrDefault(), 
                builder.CreateString(ruleDevice.BacnetValue ?? string.Empty));
        }
        /// <summary>
        /// This overload passes its throttle through as it is, without a null fallback.
        /// </summary>
        private static Offset<fbRuleDevice> Create(FlatBufferBuilder builder, RuleDevice ruleDevice)
        {
            var device = ruleDevice.Device;
            return fbRuleDevice.CreatefbRuleDevice(builder, 
                (fbParticleDevice) (int) (byte) device.ParticleDevice,
                ruleDevice.Throttle, 
                builder.CreateString(ruleDevice.BacnetValue ?? string.Empty));
        }
        /// <summary>
        /// Used by the schedule and timer builders. A null throttle is written as 0.
        /// </summary>
        private static Offset<fbRuleDevice> Create(FlatBufferBuilder builder, MemoryRuleDeviceSetpoint ruleDevice)
        {
            var device = ruleDevice.Device;
            return fbRuleDevice.CreatefbRuleDevice(builder, 
                (fbParticleDevice) (int) (byte) device.ParticleDevice,
                ruleDevice.Throttle.GetValueOrDefault(), 
                builder.CreateString(ruleDevice.BacnetValue ?? string.Empty));
        }
    }
}
