/*
 * Builds human-readable text for a controller's rules. This text has three parts: the description
 * of the rule being edited, fixed caution notes for certain device types, and descriptions of
 * other active timers, schedules and sensor triggers that act on the same device in the same rule
 * group. The constructor captures the edited rule of each kind along with the controller, whose
 * Schedules, Timers, SensorTriggers and Modules are searched. The other-rules methods leave out
 * the matching edited rule so it is not listed twice. The Show*Warning methods report whether
 * rules of the other kinds share the device and group. All wording comes from the injected
 * formatter, and SensorTrigger carries the fields that formatter needs for one trigger.
 */
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Services.Resources;
using Elnorex.Models.Api;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;

namespace Elnorex.Services.Rules
{
    public class RulesEvaluator : IRulesEvaluator
    {
        /// <summary>
        /// These three hold the rule currently being edited, one per kind. Each is compared with !=
        /// against the controller's entries so that entry is dropped from the matching other-rules
        /// list; a null here leaves every entry in.
        /// </summary>
        private readonly DeviceTimerResponse _timer;
        private readonly DeviceScheduleResponse _schedule;
        private readonly DeviceSensorTriggerResponse _sensorTrigger;
        /// <summary>
        /// Must be non-null for any method that reaches the getActive* helpers, since they read its
        /// collections directly.
        /// </summary>
        private readonly Container _controller;
        private readonly IEnumerable<ModuleResponse> _modules;
        private readonly IRuleDescriptionFormatter _ruleDescriptionFormatter;

        public RulesEvaluator(DeviceTimerResponse timer, DeviceScheduleResponse schedule, DeviceSensorTriggerResponse sensorTrigger, Container controller, IRuleDescriptionFormatter ruleDescriptionFormatter)
        {
            _timer = timer;
            _schedule = schedule;
            _sensorTrigger = sensorTrigger;
            _controller = controller;
            // The null-conditional lets construction succeed with a null controller. Even so,
            // getSensorTriggerRuleDescriptions needs _modules non-null whenever the device has
            // active sensor triggers other than _sensorTrigger.
            _modules = controller?.Modules;
            _ruleDescriptionFormatter = ruleDescriptionFormatter;
        }

        /// <summary>
        /// Returns the schedule's own description first, then any device-type notes. Union also
        /// drops duplicates, so a note identical to the main text would appear once.
        /// </summary>
        public IEnumerable<string> GetScheduleDescription(ICollection<DeviceResponse> devices, DayOfWeek daysOfWeek, TimeSpan startTime, TimeSpan endTime)
        {
            var deviceNames = devices.Select(d => d.Name).ToArray();
            var scheduleDescription = _ruleDescriptionFormatter.GetScheduleDescription(deviceNames, daysOfWeek, startTime, endTime);

            var exceptionDescriptions = getExceptionDescriptions(devices);
            return new[] { scheduleDescription }.Union(exceptionDescriptions);
        }

        /// <summary>
        /// Lists the device's other active rules in its rule group in the order timers, schedules,
        /// sensor triggers. A null device yields an empty array instead of an exception.
        /// </summary>
        public IEnumerable<string> GetScheduleOtherRulesDescription(DeviceResponse device, Guid ruleGroupId)
        {
            if (device == null)
                return new string[0];

            var otherRulesDescriptions = new List<string>();

            var activeTimersForDevice = getActiveTimersForDevice(device, ruleGroupId);
            foreach (var timer in activeTimersForDevice)
            {
                otherRulesDescriptions.Add(_ruleDescriptionFormatter.GetTimerDescription(timer.DayNightOption, timer.StartTime, timer.EndTime, new[] { device.Name }, timer.Frequency, timer.Duration));
            }

            // Only the schedule being edited is removed here. Every active timer is listed because
            // the edited rule is a schedule.
            var activeSchedulesForDevice = getActiveSchedulesForDevice(device, ruleGroupId).Where(s => s != _schedule);
            foreach (var schedule in activeSchedulesForDevice)
            {
                otherRulesDescriptions.Add(_ruleDescriptionFormatter.GetScheduleDescription(new[] { device.Name }, schedule.DaysOfWeek, schedule.StartTime, schedule.EndTime));
            }

            otherRulesDescriptions.AddRange(getSensorTriggerRuleDescriptions(device, ruleGroupId));

            return otherRulesDescriptions;
        }

        /// <summary>
        /// sensorTrigger is a struct passed by value, so these assignments fill in the local copy
        /// before formatting and leave the caller's value unchanged. Sensor and Devices must be
        /// non-null.
        /// </summary>
        public IEnumerable<string> GetSensorTriggerDescription(SensorTrigger sensorTrigger)
        {
            sensorTrigger.ParticleSensor = sensorTrigger.Sensor.ParticleSensor;
            sensorTrigger.SensorName = sensorTrigger.Sensor.Name;
            sensorTrigger.DeviceNames = sensorTrigger.Devices.Select(d => d.Name).ToArray();

            var sensorTriggerDescription = _ruleDescriptionFormatter.GetSensorTriggerDescription(sensorTrigger);

            var exceptionDescriptions = getExceptionDescriptions(sensorTrigger.Devices);
            return new[] { sensorTriggerDescription }.Union(exceptionDescriptions);
        }

        /// <summary>
        /// Same as the schedule variant except that no schedule is excluded. Only the edited sensor
        /// trigger is left out, inside getSensorTriggerRuleDescriptions.
        /// </summary>
        public IEnumerable<string> GetSensorTriggerOtherRulesDescription(DeviceResponse device, Guid ruleGroupId)
        {
            if (device == null)
                return new string[0];

            var otherRulesDescriptions = new List<string>();

            var activeTimersForDevice = getActiveTimersForDevice(device, ruleGroupId);
            foreach (var timer in activeTimersForDevice)
            {
                otherRulesDescriptions.Add(_ruleDescriptionFormatter.GetTimerDescription(timer.DayNightOption, timer.StartTime, timer.EndTime, new[] { device.Name }, timer.Frequency, timer.Duration));
            }

            var activeSchedulesForDevice = getActiveSchedulesForDevice(device, ruleGroupId);
            foreach (var schedule in activeSchedulesForDevice)
            {
                otherRulesDescriptions.Add(_ruleDescriptionFormatter.GetScheduleDescription(new[] { device.Name }, schedule.DaysOfWeek, schedule.StartTime, schedule.EndTime));
            }

            otherRulesDescriptions.AddRange(getSensorTriggerRuleDescriptions(device, ruleGroupId));

            return otherRulesDescriptions;
        }

        /// <summary>
        /// timeSpan fills the position that the other-rules paths fill with a timer's Frequency.
        /// devices supplies both the names and the device types checked for notes.
        /// </summary>
        public IEnumerable<string> GetTimerDescription(DayNightOption selectedTimeOfDayIndex, TimeSpan? startTime, TimeSpan? endTime, ICollection<DeviceResponse> devices, TimeSpan timeSpan, TimeSpan duration)
        {
            var deviceNames = devices.Select(d => d.Name).ToArray();
            var timerDescription = _ruleDescriptionFormatter.GetTimerDescription(selectedTimeOfDayIndex, startTime, endTime, deviceNames, timeSpan, duration);

            var exceptionDescriptions = getExceptionDescriptions(devices);
            return new[] { timerDescription }.Union(exceptionDescriptions);
        }

        /// <summary>
        /// Here the edited timer is excluded while every active schedule is listed.
        /// </summary>
        public IEnumerable<string> GetTimerOtherRulesDescription(DeviceResponse device, Guid ruleGroupId)
        {
            if (device == null)
                return new string[0];

            var otherRulesDescriptions = new List<string>();

            var activeTimersForDevice = getActiveTimersForDevice(device, ruleGroupId).Where(t => t != _timer);
            foreach (var timer in activeTimersForDevice)
            {
                otherRulesDescriptions.Add(_ruleDescriptionFormatter.GetTimerDescription(timer.DayNightOption, timer.StartTime, timer.EndTime, new[] { device.Name }, timer.Frequency, timer.Duration));
            }

            var activeSchedulesForDevice = getActiveSchedulesForDevice(device, ruleGroupId);
            foreach (var schedule in activeSchedulesForDevice)
            {
                otherRulesDescriptions.Add(_ruleDescriptionFormatter.GetScheduleDescription(new[] { device.Name }, schedule.DaysOfWeek, schedule.StartTime, schedule.EndTime));
            }

            otherRulesDescriptions.AddRange(getSensorTriggerRuleDescriptions(device, ruleGroupId));

            return otherRulesDescriptions;
        }

        /// <summary>
        /// Finds the module whose Devices contains the device. SingleOrDefault yields null when
        /// none does and throws InvalidOperationException when more than one does. A null module or
        /// null sensor makes the result false.
        /// </summary>
        public static bool IsLightLevelTrigger(IEnumerable<ModuleResponse> controllerModules, DeviceResponse device, SensorResponse sensor)
        {
            return IsLightLevelTrigger(controllerModules.SingleOrDefault(m => m.Devices.Contains(device))?.ProductType, sensor?.ParticleSensor);
        }

        /// <summary>
        /// True only for a Light sensor on a LightDome module. A null on either side compares
        /// unequal under lifted nullable equality, so (null, Light) gives false.
        /// </summary>
        public static bool IsLightLevelTrigger(ProductType? moduleProductType, ParticleSensor? particleSensor)
        {
            return particleSensor == ParticleSensor.Light && moduleProductType == ProductType.LightDome;
        }

        /// <summary>
        /// Each Show*Warning method checks the two rule kinds other than its own, for the same
        /// device and rule group. Here the check is for an active sensor trigger or timer.
        /// </summary>
        public bool ShowScheduleWarning(DeviceResponse device, Guid ruleGroupId)
        {
            if (device == null)
                return false;

            return getActiveSensorTriggersForDevice(device, ruleGroupId).Any() || getActiveTimersForDevice(device, ruleGroupId).Any();
        }

        public bool ShowSensorTriggerWarning(DeviceResponse device, Guid ruleGroupId)
        {
            if (device == null)
                return false;

            return getActiveSchedulesForDevice(device, ruleGroupId).Any() || getActiveTimersForDevice(device, ruleGroupId).Any();
        }

        public bool ShowTimerWarning(DeviceResponse device, Guid ruleGroupId)
        {
            if (device == null)
                return false;

            return getActiveSchedulesForDevice(device, ruleGroupId).Any() || getActiveSensorTriggersForDevice(device, ruleGroupId).Any();
        }

        /// <summary>
        /// Filters lazily on device Guid, IsActive and rule group, so the query reads the
        /// controller's current list each time it is enumerated. Any() stops at the first match.
        /// </summary>
        private IEnumerable<DeviceScheduleResponse> getActiveSchedulesForDevice(DeviceResponse device, Guid ruleGroupId)
        {
            return _controller.Schedules.Where(s => s.DeviceId == device.Guid && s.IsActive && s.RuleGroupId == ruleGroupId);
        }

        private IEnumerable<DeviceSensorTriggerResponse> getActiveSensorTriggersForDevice(DeviceResponse device, Guid ruleGroupId)
        {
            return _controller.SensorTriggers.Where(t => t.DeviceId == device.Guid && t.IsActive && t.RuleGroupId == ruleGroupId);
        }

        private IEnumerable<DeviceTimerResponse> getActiveTimersForDevice(DeviceResponse device, Guid ruleGroupId)
        {
            return _controller.Timers.Where(t => t.DeviceId == device.Guid && t.IsActive && t.RuleGroupId == ruleGroupId);
        }

        /// <summary>
        /// Adds up to three notes in a fixed order: CO2 devices (per IsCo2), valves or pumps, then
        /// dosing pumps. Each note appears once however many devices match, and an empty collection
        /// gives an empty list.
        /// </summary>
        private static IEnumerable<string> getExceptionDescriptions(ICollection<DeviceResponse> devices)
        {
            var exceptionDescriptions = new List<string>();

            if (devices.Any(d => d.DeviceType.IsCo2()))
            {
                exceptionDescriptions.Add(Documentation.Co2ExceptionDescription);
            }
            if (devices.Any(d => d.DeviceType == DeviceType.Valve || d.DeviceType == DeviceType.Pump))
            {
                exceptionDescriptions.Add(Documentation.ReservoirFillDrainExceptionDescription);
            }
            if (devices.Any(d => d.DeviceType == DeviceType.DosingPump))
            {
                exceptionDescriptions.Add(Documentation.DosingPumpExceptionDescription);
            }

            return exceptionDescriptions;
        }

        /// <summary>
        /// Builds and formats a SensorTrigger for each active trigger on the device other than the
        /// one being edited.
        /// </summary>
        private IEnumerable<string> getSensorTriggerRuleDescriptions(DeviceResponse device, Guid ruleGroupId)
        {
            var otherRuleDescriptions = new List<string>();

            foreach (var sensorTrigger in getActiveSensorTriggersForDevice(device, ruleGroupId).Where(t => t != _sensorTrigger))
            {
                // Searches every module's sensors for the trigger's SensorId and takes the first
                // match. A trigger whose sensor is not found gets no description.
                var sensor = _modules.SelectMany(s => s.Sensors).FirstOrDefault(s => s.Guid == sensorTrigger.SensorId);
                // Any ComparisonType other than Above is named Below.
                var comparisonName = sensorTrigger.ComparisonType == ComparisonType.Above ? "Above" : "Below";

                if (sensor != null)
                {
                    var isLightLevelTrigger = IsLightLevelTrigger(_modules, device, sensor);
                    // Converts the stored setpoint, deadband and offset into the Value and
                    // ResetThreshold placed on the trigger below.
                    var (value, resetThreshold) = DeviceSensorTrigger.CalculateValueFromSetPoint(sensorTrigger.ComparisonType, sensorTrigger.SetpointValue, sensorTrigger.Deadband, sensorTrigger.SetpointOffset);

                    // Devices is left null, so the device appears only through DeviceNames.
                    var ruleSensorTrigger = new SensorTrigger
                    {
                        DayNightOption = sensorTrigger.DayNightOption,
                        StartTime = sensorTrigger.StartTime,
                        EndTime = sensorTrigger.EndTime,
                        ParticleSensor = sensor.ParticleSensor,
                        SensorName = sensor.Name,
                        DeviceNames = new[] { device.Name },
                        ComparisonName = comparisonName,
                        MinimumDuration = sensorTrigger.MinimumDuration,
                        MinRunDuration = sensorTrigger.MinRunDuration,
                        MaxRunDuration = sensorTrigger.MaxRunDuration,
                        MaxRunForceOff = sensorTrigger.MaxRunForceOff,
                        Value = value,
                        ResetThreshold = resetThreshold,
                        IsLightLevelTrigger = isLightLevelTrigger,
                        IsAdaptiveLightDimming = sensorTrigger.IsAdaptiveLightDimming,
                        IsOverride = sensorTrigger.IsOverride,
                        Sensor = sensor
                    };

                    var ruleDescription = _ruleDescriptionFormatter.GetSensorTriggerDescription(ruleSensorTrigger);
                    otherRuleDescriptions.Add(ruleDescription);
                }
            }

            return otherRuleDescriptions;
        }
    }

    /// <summary>
    /// Value type holding what the formatter needs to describe one sensor trigger.
    /// GetSensorTriggerDescription derives its names from Sensor and Devices, while
    /// getSensorTriggerRuleDescriptions sets them directly.
    /// </summary>
    public struct SensorTrigger
    {
        // Common to SensorTrigger and DeviceTimer
        public DayNightOption DayNightOption { get; set; }

        // Common to SensorTrigger and Schedule
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }

        // Sensor Information
        public ParticleSensor ParticleSensor { get; set; }
        public SensorResponse Sensor { get; set; }
        public string SensorName { get; set; }

        // Device Trigger
        public ICollection<DeviceResponse> Devices { get; set; }
        public ICollection<string> DeviceNames { get; set; }

        // Trigger Conditions
        public string ComparisonName { get; set; }
        /// <summary>
        /// In the other-rules path these two come from
        /// DeviceSensorTrigger.CalculateValueFromSetPoint; otherwise the caller supplies them.
        /// </summary>
        public decimal Value { get; set; }
        public decimal ResetThreshold { get; set; }

        public TimeSpan? MinimumDuration { get; set; }

        public TimeSpan? MinRunDuration { get; set; }
        public TimeSpan? MaxRunDuration { get; set; }
        public bool? MaxRunForceOff { get; set; }

        public bool IsLightLevelTrigger { get; set; }
        public bool IsAdaptiveLightDimming { get; set; }

        public bool IsOverride { get; set; }

        /// <summary>
        /// Equal only when all eighteen properties match. The two collections are compared element
        /// by element in order: both null counts as equal, and one null counts as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed value of another type, or null, fails this test and is never equal.
            if (!(obj is SensorTrigger))
            {
                return false;
            }

            SensorTrigger data = (SensorTrigger)obj;
            return DayNightOption.Equals(data.DayNightOption) &&
                   EqualityComparer<TimeSpan?>.Default.Equals(StartTime, data.StartTime) &&
                   EqualityComparer<TimeSpan?>.Default.Equals(EndTime, data.EndTime) &&
                   ParticleSensor.Equals(data.ParticleSensor) &&
                   EqualityComparer<SensorResponse>.Default.Equals(Sensor, data.Sensor) &&
                   SensorName == data.SensorName &&
                   (Devices == null && data.Devices == null || Devices != null && data.Devices != null && Devices.SequenceEqual(data.Devices)) &&
                   (DeviceNames == null && data.DeviceNames == null || DeviceNames != null && data.DeviceNames != null && DeviceNames.SequenceEqual(data.DeviceNames)) &&
                   ComparisonName == data.ComparisonName &&
                   Value == data.Value &&
                   ResetThreshold == data.ResetThreshold &&
                   EqualityComparer<TimeSpan?>.Default.Equals(MinimumDuration, data.MinimumDuration) &&
                   EqualityComparer<TimeSpan?>.Default.Equals(MinRunDuration, data.MinRunDuration) &&
                   EqualityComparer<TimeSpan?>.Default.Equals(MaxRunDuration, data.MaxRunDuration) &&
                   MaxRunForceOff == data.MaxRunForceOff &&
                   IsLightLevelTrigger == data.IsLightLevelTrigger &&
                   IsAdaptiveLightDimming == data.IsAdaptiveLightDimming &&
                   IsOverride == data.IsOverride;
        }

        /// <summary>
        /// Folds the properties in declaration order from a fixed seed. IsAdaptiveLightDimming is
        /// not folded in; equal values still hash alike because Equals checks it separately.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1387848659;
            hashCode = hashCode * -1521134295 + DayNightOption.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan?>.Default.GetHashCode(StartTime);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan?>.Default.GetHashCode(EndTime);
            hashCode = hashCode * -1521134295 + ParticleSensor.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<SensorResponse>.Default.GetHashCode(Sensor);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SensorName);
            // Sequence hashes depend on order, matching the ordered SequenceEqual in Equals.
            hashCode = hashCode * -1521134295 + getSequenceHashCode(Devices);
            hashCode = hashCode * -1521134295 + getSequenceHashCode(DeviceNames);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ComparisonName);
            hashCode = hashCode * -1521134295 + Value.GetHashCode();
            hashCode = hashCode * -1521134295 + ResetThreshold.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan?>.Default.GetHashCode(MinimumDuration);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan?>.Default.GetHashCode(MinRunDuration);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan?>.Default.GetHashCode(MaxRunDuration);
            hashCode = hashCode * -1521134295 + MaxRunForceOff.GetHashCode();
            hashCode = hashCode * -1521134295 + IsLightLevelTrigger.GetHashCode();
            hashCode = hashCode * -1521134295 + IsOverride.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// A null sequence hashes to 0 and an empty one to 17. For two items hashing to 1 and 2,
        /// the result is 17*31+1 = 528, then 528*31+2 = 16370.
        /// </summary>
        private static int getSequenceHashCode<T>(IEnumerable<T> items)
        {
            if (items == null)
                return 0;

            // unchecked lets long sequences wrap around instead of throwing OverflowException in a
            // checked build.
            unchecked
            {
                var hash = 17;
                foreach (var item in items)
                    hash = hash * 31 + EqualityComparer<T>.Default.GetHashCode(item);
                return hash;
            }
        }
    }
}
