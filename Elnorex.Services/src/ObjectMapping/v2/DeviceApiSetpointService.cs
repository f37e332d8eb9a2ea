/*
 * Holds per-key setpoint lists and schedule entries, and uses them to overwrite device rule values
 * before they are sent on. Callers first register data through the two Append methods. The Update
 * methods then look entries up by each object's RuleGroupId and change the object in place. Sensor
 * triggers get a deadband-adjusted value and reset pair from GetMapping. Rule devices get a
 * converted setpoint or a scaled throttle from GetSetpointValue. Schedules, triggers and timers
 * can have their time windows replaced from the schedule entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;
using Elnorex.Models.Operational.Setpoint;

namespace Elnorex.Services.ObjectMapping.v2
{
    public class DeviceApiSetpointService : IDeviceApiSetpointService
    {
        public ScheduleSetPointEntry Schedule { get; set; }

        public DeviceApiSetpointService()
        {
            _setpointMap = new Dictionary<int, IEnumerable<SetPointEntry>>();
            _scheduleMap = new Dictionary<int, ScheduleSetPointEntry>();
        }

        /// <summary>
        /// Registration is first-wins: a second call with the same key is ignored, so the list
        /// stored first is kept.
        /// </summary>
        public void AppendSetpointMapping(int key, IEnumerable<SetPointEntry> items)
        {
            if (!_setpointMap.ContainsKey(key))
            {
                _setpointMap.Add(key, items);
            }
        }

        /// <summary>
        /// As with setpoint lists, only the first schedule registered for a key is kept, and later
        /// calls with that key do nothing.
        /// </summary>
        public void AppendScheduleMapping(int key, ScheduleSetPointEntry schedule)
        {
            if (!_scheduleMap.ContainsKey(key))
            {
                _scheduleMap.Add(key, schedule);
            }
        }

        /// <summary>
        /// Returns the pair (value, reset), converted to outputUOM and spread by the deadband. When
        /// there is no key, no option, a null list, no matching entry or no output unit, it returns
        /// the caller's current pair unchanged.
        /// </summary>
        public Tuple<decimal, decimal> GetMapping(int key, SetpointVariables? setpointOption, ComparisonType compare, decimal currentValue, decimal currentReset, decimal deadband, decimal offset, UnitOfMeasure? outputUOM)
        {
            if (_setpointMap.ContainsKey(key) && setpointOption.HasValue)
            {
                var setpoints = _setpointMap[key];
                if (setpoints != null)
                {
                    // If several entries share the requested type, the first one in the list is
                    // used.
                    var selectedSetpoint = setpoints.FirstOrDefault(x => x.SetpointType == setpointOption.GetValueOrDefault() && setpointOption.HasValue);

                    if (selectedSetpoint != null && outputUOM.HasValue)
                    {
                        var convertedValue = SensorReadingConverter.ConvertToSpecificUom(selectedSetpoint.Value, selectedSetpoint.SetpointType.SetpointDefaultUOM(), (UnitOfMeasure)outputUOM, (DataPointMetric)selectedSetpoint.SetpointType.SetpointDefaultDataPointMetric());
                        decimal deviceValue;
                        decimal deviceReset;
                        // With ActualIsAbove, the value sits above the setpoint and the reset
                        // below it. For setpoint 20, deadband 1 and offset 0.5 this gives (21.5,
                        // 19.5); any other comparison gives (19.5, 21.5).
                        if (compare == ComparisonType.ActualIsAbove)
                        {
                            deviceValue = (convertedValue + deadband) + offset;
                            deviceReset = (convertedValue - deadband) + offset;
                        }
                        else
                        {
                            deviceValue = (convertedValue - deadband) + offset;
                            deviceReset = (convertedValue + deadband) + offset;
                        }


                        return new Tuple<decimal, decimal>(deviceValue, deviceReset);
                    }
                }
            }
            return new Tuple<decimal, decimal>(currentValue, currentReset);
        }

        /// <summary>
        /// Returns the setpoint in outputUOM, or null when nothing matches.
        /// </summary>
        public decimal? GetSetpointValue(int key, SetpointVariables? setpointOption, UnitOfMeasure? outputUOM)
        {
            // Intensity is read from the schedule entry without unit conversion. If no schedule is
            // registered for the key, the lookup falls through to the setpoint list.
            if (setpointOption == SetpointVariables.Intensity && _scheduleMap.ContainsKey(key))
            {
                return _scheduleMap[key]?.Intensity;
            }

            if (_setpointMap.ContainsKey(key) && setpointOption.HasValue)
            {
                var setpoints = _setpointMap[key];
                // Without an output unit no conversion is possible, so the method returns null
                // even when a matching entry exists.
                if (setpoints != null && outputUOM.HasValue)
                {
                    var selectedSetpoint = setpoints.FirstOrDefault(x => x.SetpointType == setpointOption.GetValueOrDefault() && setpointOption.HasValue);
                    if (selectedSetpoint == null) return null;
                    return SensorReadingConverter.ConvertToSpecificUom(selectedSetpoint.Value, selectedSetpoint.SetpointType.SetpointDefaultUOM(), (UnitOfMeasure)outputUOM, (DataPointMetric)selectedSetpoint.SetpointType.SetpointDefaultDataPointMetric());
                }
            }
            return null;
        }

        public ScheduleSetPointEntry GetScheduleSetPointEntry(int key)
        {
            if (_scheduleMap.ContainsKey(key))
            {
                return _scheduleMap[key];
            }
            return null;
        }

        /// <summary>
        /// Both outputs start as the device's own values, so they come back unchanged when there is
        /// no setpoint or no value is found.
        /// </summary>
        public void UpdateRuleDevice(int key, RuleDevice ruleDevice, out string bacnetValue, out byte throttle)
        {
            bacnetValue = ruleDevice.BacnetValue;
            throttle = ruleDevice.Throttle;

            if (ruleDevice.SetpointOption.HasSetpoint())
            {
                var setpointValue = GetSetpointValue(key, ruleDevice.SetpointOption, ruleDevice.UnitOfMeasure);
                if (setpointValue.HasValue)
                {
                    if (ruleDevice.SetpointOption == SetpointVariables.Intensity)
                    {
                        // Intensity scales the existing throttle as a percentage. For example,
                        // throttle 80 at intensity 50 gives 80 / 100 * 50 = 40. The byte cast
                        // drops any fraction, so 40.8 becomes 40.
                        var newThrottle = (decimal)throttle / 100 * (decimal)setpointValue;
                        throttle = (byte) newThrottle;
                    }
                    else
                    {
                        if (setpointValue != null) 
                            bacnetValue = setpointValue.ToString();
                    }

                    // The offset applies to whatever bacnetValue now holds, as long as it parses
                    // as a decimal. For Intensity that is the device's original BACnet value,
                    // because only the throttle was changed. For example, "21.5" with offset 1
                    // becomes "22.5".
                    if (ruleDevice.SetpointOffset.HasValue && decimal.TryParse(bacnetValue, out var val))
                    {
                        val += ruleDevice.SetpointOffset.Value;
                        bacnetValue = val.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Only StartTime and EndTime options change the schedule, and only when a schedule entry
        /// exists for its RuleGroupId.
        /// </summary>
        public void UpdateSchedule(DeviceSchedule schedule)
        {
            if (schedule.SetpointOption.HasSetpoint() && 
                (schedule.SetpointOption == SetpointVariables.StartTime || schedule.SetpointOption == SetpointVariables.EndTime))
            {
                /*
                 * where schedule has a setpoint choice of start or end time
                 * we need to assess which value is required based on the setpoint
                 */
                if (schedule.SetpointOption.HasSetpoint() && (schedule.SetpointOption == SetpointVariables.StartTime || schedule.SetpointOption == SetpointVariables.EndTime))
                {
                    var entry = GetScheduleSetPointEntry(schedule.RuleGroupId);
                    if (entry != null)
                    {
                        // StartTime copies the entry's window and fades as they are. EndTime swaps
                        // start and end and clears both fades.
                        schedule.StartTime = schedule.SetpointOption == SetpointVariables.StartTime ? entry.StartTime : entry.EndTime;
                        schedule.EndTime = schedule.SetpointOption == SetpointVariables.StartTime ? entry.EndTime : entry.StartTime;
                        schedule.ThrottleFadeIn = schedule.SetpointOption == SetpointVariables.StartTime ? entry.ThrottleFadeIn : 0;
                        schedule.ThrottleFadeOut = schedule.SetpointOption == SetpointVariables.StartTime ? entry.ThrottleFadeOut : 0;
                    }
                }
            }
        }

        /// <summary>
        /// The threshold step and the day/night step run independently, so one trigger can receive
        /// both.
        /// </summary>
        public void UpdateSensorTrigger(DeviceSensorTrigger sensorTrigger)
        {
            if (sensorTrigger.SetpointOption.HasSetpoint())
            {
                // If the trigger has no sensor, the output unit is null and GetMapping returns the
                // trigger's current Value and ResetThreshold unchanged.
                var mapping = GetMapping(sensorTrigger.RuleGroupId, sensorTrigger.SetpointOption.GetValue(),
                    sensorTrigger.ComparisonType, sensorTrigger.Value, sensorTrigger.ResetThreshold,
                    sensorTrigger.Deadband, sensorTrigger.SetPointOffset,
                    sensorTrigger.Sensor?.CalibrationUnitOfMeasure);

                sensorTrigger.Value = mapping.Item1;
                sensorTrigger.ResetThreshold = mapping.Item2;
            }

            if (sensorTrigger.DayNightOption.IsDayOrNight())
            {
                if (sensorTrigger.RuleGroup.RoomId.HasValue)
                {
                    var entry = GetScheduleSetPointEntry(sensorTrigger.RuleGroupId);
                    if (entry != null)
                    {
                        // The original option is saved before it is overwritten, because it
                        // decides below whether the window is kept (Day) or inverted (Night).
                        // Setting Override means a later call no longer sees Day or Night and
                        // leaves the times alone.
                        var option = sensorTrigger.DayNightOption;
                        sensorTrigger.DayNightOption = DayNightOption.Override;
                        sensorTrigger.StartTime = option == DayNightOption.Day ? entry.StartTime : entry.EndTime;
                        sensorTrigger.EndTime = option == DayNightOption.Day ? entry.EndTime : entry.StartTime;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same day/night rule as the sensor trigger: a timer in a room group takes the
        /// schedule entry's window, inverted for Night, and is switched to Override.
        /// </summary>
        public void UpdateTimer(DeviceTimer timer)
        {
            if (timer.DayNightOption.IsDayOrNight())
            {
                if (timer.RuleGroup.RoomId.HasValue)
                {
                    var entry = GetScheduleSetPointEntry(timer.RuleGroupId);
                    if (entry != null)
                    {
                        var option = timer.DayNightOption;
                        timer.DayNightOption = DayNightOption.Override;
                        timer.StartTime = option == DayNightOption.Day ? entry.StartTime : entry.EndTime;
                        timer.EndTime = option == DayNightOption.Day ? entry.EndTime : entry.StartTime;
                    }
                }
            }
        }

        /// <summary>
        /// Setpoint lists by key, filled once per key by AppendSetpointMapping.
        /// </summary>
        private readonly Dictionary<int, IEnumerable<SetPointEntry>> _setpointMap;
        /// <summary>
        /// Schedule entries by key, used for Intensity values and for start/end time windows.
        /// </summary>
        private readonly Dictionary<int, ScheduleSetPointEntry> _scheduleMap;
    }
}
