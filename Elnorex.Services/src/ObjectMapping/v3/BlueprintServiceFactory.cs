/*
 * Turns setpoint configuration models that callers register beforehand into in-memory setpoint
 * records for sensor triggers, schedules, timers and temperature-setpoint time series. Three
 * dictionaries hold the state the Create methods read. One holds lists per rule group, one holds
 * lists per entity (room, blueprint or the controller key), and one holds a single model per rule
 * group. Registration must happen before the Create methods run, because those methods return an
 * empty list when no entry exists. Each model in a rule group's list yields one record, and every
 * rule device passed in is translated through CreateRuleDevice against that model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Operational.Setpoint;
using DeviceSchedule = Elnorex.Models.Operational.DeviceSchedule;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;
using DeviceTimer = Elnorex.Models.Operational.DeviceTimer;
using Sensor = Elnorex.Models.Operational.Sensor;

namespace Elnorex.Services.ObjectMapping.v3;

public class BlueprintServiceFactory
    {
        /// <summary>
        /// Entity key that CreateTimeSeries falls back to when neither the room nor its blueprint
        /// has day/night settings.
        /// </summary>
        public const int CONTROLLER_KEY = 0;
        
        /// <summary>
        /// Lists per rule group that are read by the sensor-trigger, schedule and timer builders,
        /// with one output record per list entry.
        /// </summary>
        private readonly Dictionary<int, List<SetpointConfigurationModel>> _mapper;
        /// <summary>
        /// Lists per entity id (room, blueprint or CONTROLLER_KEY) that are read only by
        /// CreateTimeSeries.
        /// </summary>
        private readonly Dictionary<int, List<SetpointConfigurationModel>> _dayNightSetpointMapper;
        /// <summary>
        /// Holds one model per rule group; a later registration replaces an earlier one.
        /// </summary>
        private readonly Dictionary<int, SetpointConfigurationModel> _setpointMapper;

        public BlueprintServiceFactory()
        {
            _mapper = new Dictionary<int, List<SetpointConfigurationModel>>();
            _dayNightSetpointMapper = new Dictionary<int, List<SetpointConfigurationModel>>();
            _setpointMapper = new Dictionary<int, SetpointConfigurationModel>();
        }
        
        public bool HasMap(int ruleGroupId)
        {
            return _mapper.ContainsKey(ruleGroupId);
        }
        
        public bool HasBlueprint(int ruleGroupId)
        {
            if (_mapper.ContainsKey(ruleGroupId))
            {
                // ToList copies the stored list, and only the first entry's HasBlueprint flag
                // decides the answer; a missing or empty group yields false.
                var settings = _mapper[ruleGroupId].ToList();

                if (settings != null && settings.Count() > 0)
                {
                    return settings.First().HasBlueprint;
                }
            }

            return false;
        }

        /// <summary>
        /// Last write wins: a repeated id overwrites the stored model rather than adding a second
        /// one.
        /// </summary>
        public void AppendSetpointGroup(int ruleGroupId, SetpointConfigurationModel settingModel)
        {
            if (!_setpointMapper.ContainsKey(ruleGroupId))
            {
                _setpointMapper.Add(ruleGroupId, settingModel);
                return;
            }
            
            _setpointMapper[ruleGroupId] = settingModel;
        }

        /// <summary>
        /// Accumulates rather than replaces, so calling twice with the same models duplicates them,
        /// and each duplicate later produces its own record.
        /// </summary>
        public void AppendRuleGroup(int ruleGroupId, IEnumerable<SetpointConfigurationModel> settingModels)
        {
            if (!_mapper.ContainsKey(ruleGroupId))
            {
                _mapper.Add(ruleGroupId, new List<SetpointConfigurationModel>());
            }
            
            _mapper[ruleGroupId].AddRange(settingModels);
        }

        /// <summary>
        /// Adds a batch to the entity's list, creating the list on first use; CreateTimeSeries
        /// reads these lists.
        /// </summary>
        public void AppendSetpointByEntity(int entityId, IEnumerable<SetpointConfigurationModel> settingModels)
        {
            if (!_dayNightSetpointMapper.ContainsKey(entityId))
            {
                _dayNightSetpointMapper.Add(entityId, new List<SetpointConfigurationModel>());
            }
            
            _dayNightSetpointMapper[entityId].AddRange(settingModels);
        }
        
        /// <summary>
        /// Single-model variant of the batch overload; it appends to the same per-entity list.
        /// </summary>
        public void AppendSetpointByEntity(int entityId, SetpointConfigurationModel settingModels)
        {
            if (!_dayNightSetpointMapper.ContainsKey(entityId))
            {
                _dayNightSetpointMapper.Add(entityId, new List<SetpointConfigurationModel>());
            }
            
            _dayNightSetpointMapper[entityId].Add(settingModels);
        }

        /// <summary>
        /// Gets the setpoint configuration for the given rule group id
        /// </summary>
        public SetpointConfigurationModel GetSetpointConfigValues(int ruleGroupId)
        {
            if (_setpointMapper.ContainsKey(ruleGroupId))
            {
                return _setpointMapper[ruleGroupId];
            }

            return null;
        }

        /// <summary>
        /// Produces one sensor-trigger record per configuration model in the trigger's rule group,
        /// and returns an empty list when the group was never registered.
        /// </summary>
        public IEnumerable<MemorySensorTriggerSetpoint> CreateFromSensorTrigger(
            DeviceSensorTrigger sensorTrigger,
            IEnumerable<RuleDevice> ruleDevices)
        {
            var results = new List<MemorySensorTriggerSetpoint>();
            if (HasMap(sensorTrigger.RuleGroupId))
            {
                var settings = _mapper[sensorTrigger.RuleGroupId];

                foreach (var setting in settings)
                {
                    var record = MemorySensorTriggerSetpoint.Generate(sensorTrigger);

                    record.BlueprintStartTime = setting.BlueprintStartTime;
                    // ActiveStartTime must be set on every model in the group, since .Value on an
                    // empty nullable throws InvalidOperationException.
                    record.SetpointStartTime = setting.ActiveStartTime.Value;
                    // An open-ended model gets an end ten years after the current UTC time.
                    record.SetpointEndTime = setting.ActiveEndTime ?? DateTime.UtcNow.AddYears(10);
                    record.TransitionType = setting.TransitionType;

                    // The threshold and reset threshold are filled only when the trigger names a
                    // setpoint and the model has a value for it; otherwise the values from
                    // Generate stay.
                    if (SetPointExtensions.HasSetpoint(sensorTrigger.SetpointOption))
                    {
                        var setpointValue = setting.GetValueBySetpoint(sensorTrigger.SetpointOption.Value);

                        if (setpointValue.HasValue)
                        {
                            var values = GetRange(
                                sensorTrigger.SetpointOption.Value,
                                sensorTrigger.ComparisonType,
                                setpointValue.Value,
                                sensorTrigger.Deadband,
                                sensorTrigger.SetPointOffset,
                                sensorTrigger.Sensor.UnitOfMeasure);

                            record.Value = values.Item1;
                            record.ResetThreshold = values.Item2;
                        }
                    }

                    // A Day or Night trigger is converted into an explicit time window and marked
                    // NotApplicable. Day uses StartTime to EndTime, while Night swaps them so the
                    // window runs from the day's end to its start.
                    if (DayNightOptionExtensions.IsDayOrNight(sensorTrigger.DayNightOption))
                    {
                        var originalDayNightOption = sensorTrigger.DayNightOption;
                        record.DayNightOption = DayNightOption.NotApplicable;
                        record.StartTime = originalDayNightOption == DayNightOption.Day ? setting.StartTime : setting.EndTime;
                        record.EndTime = originalDayNightOption == DayNightOption.Day ? setting.EndTime : setting.StartTime;
                    }

                    // Every rule device is evaluated against this particular model, so device
                    // values follow the model's setpoints.
                    foreach (var rule in ruleDevices)
                    {
                        record.RuleDevices.Add(CreateRuleDevice(rule, setting));
                    }

                    results.Add(record);
                }
            }

            return results;
        }

        /// <summary>
        /// Produces one schedule record per model in the schedule's rule group, or an empty list
        /// when the group is unknown.
        /// </summary>
        public IEnumerable<MemoryScheduleSetpoint> CreateSchedule(
            DeviceSchedule schedule,
            IEnumerable<RuleDevice> ruleDevices)
        {
            var results = new List<MemoryScheduleSetpoint>();
            if (HasMap(schedule.RuleGroupId))
            {
                var settings = _mapper[schedule.RuleGroupId];

                foreach (var setting in settings)
                {
                    // Receives a fresh, empty ramp mapping for each model, so no mapping state is
                    // shared between records.
                    var rampMapping = new Dictionary<int, Tuple<byte?, string, SetpointVariables>>();
                    var record = MemoryScheduleSetpoint.Generate(schedule, rampMapping);
    

                    record.BlueprintStartTime = setting.BlueprintStartTime;
                    record.SetpointStartTime = setting.ActiveStartTime.Value;
                    record.SetpointEndTime = setting.ActiveEndTime ?? DateTime.UtcNow.AddYears(10);
                    record.TransitionType = setting.TransitionType;
                    
                    // The window and fades are copied only for the two range options.
                    // ThrottleRange takes StartTime to EndTime with the model's ramp times.
                    // DamperPositionRange takes the swapped window with both fades set to 0.
                    if (schedule.SetpointOption == SetpointVariables.ThrottleRange ||
                        schedule.SetpointOption == SetpointVariables.DamperPositionRange)
                    {
                        record.StartTime = schedule.SetpointOption == SetpointVariables.ThrottleRange ? setting.StartTime : setting.EndTime;
                        record.EndTime = schedule.SetpointOption == SetpointVariables.ThrottleRange ? setting.EndTime : setting.StartTime;
                        record.ThrottleFadeIn = schedule.SetpointOption == SetpointVariables.ThrottleRange ? setting.RampUpTime : 0;
                        record.ThrottleFadeOut = schedule.SetpointOption == SetpointVariables.ThrottleRange ? setting.RampDownTime : 0;
                    }

                    foreach (var rule in ruleDevices)
                    {
                        record.RuleDevices.Add(CreateRuleDevice(rule, setting));
                    }

                    results.Add(record);
                }
            }

            return results;
        }

        /// <summary>
        /// Produces records only when the timer is Day or Night; any other option, or an unknown
        /// rule group, gives an empty list.
        /// </summary>
        public IEnumerable<MemoryTimerSetpoint> CreateFromTimer(DeviceTimer rule, IEnumerable<RuleDevice> ruleDevices)
        {
            var results = new List<MemoryTimerSetpoint>();
            if (HasMap(rule.RuleGroupId))
            {
                if (DayNightOptionExtensions.IsDayOrNight(rule.DayNightOption))
                {
                    var settings = _mapper[rule.RuleGroupId];

                    foreach (var setting in settings)
                    {
                        var record = MemoryTimerSetpoint.Generate(rule);

                        record.BlueprintStartTime = setting.BlueprintStartTime;
                        record.SetpointStartTime = setting.ActiveStartTime.Value;
                        record.SetpointEndTime = setting.ActiveEndTime ?? DateTime.UtcNow.AddYears(10);
                        

                        var originalDayNightOption = rule.DayNightOption;
                        record.DayNightOption = DayNightOption.NotApplicable;
                        record.StartTime = originalDayNightOption == DayNightOption.Day ? setting.StartTime : setting.EndTime;
                        record.EndTime = originalDayNightOption == DayNightOption.Day ? setting.EndTime : setting.StartTime;

                        foreach (var relatedRule in ruleDevices)
                        {
                            record.RuleDevices.Add(CreateRuleDevice(relatedRule, setting));
                        }

                        results.Add(record);
                    }
                }
            }

            return results;
        }

        public IEnumerable<MemoryTimeSeriesSetpoint> CreateTimeSeries(Sensor sensor)
        {
            var results = new List<MemoryTimeSeriesSetpoint>();

            if (sensor.SensorType == SensorType.TemperatureSetpoint)
            {
                // resolve the STP linked rooms and blueprints
                var room = sensor.Rooms.FirstOrDefault(x => !x.DeleteTimestamp.HasValue);
                // Room-level settings come first, followed by settings for the room's active
                // blueprint, and both are kept when both exist.
                var settings = new List<SetpointConfigurationModel>();

                if (room != null)
                {
                    var blueprint = room.GetActiveBlueprint();

                    if (_dayNightSetpointMapper.ContainsKey(room.Id))
                    {
                        settings.AddRange(_dayNightSetpointMapper[room.Id]);
                    }
                    
                    if (blueprint != null && _dayNightSetpointMapper.ContainsKey(blueprint.Id))
                    {
                        settings.AddRange(_dayNightSetpointMapper[blueprint.Id]);
                    }
                }

                // The controller entry is used only when the room and blueprint gave nothing,
                // including when the sensor has no undeleted room.
                if (!settings.Any() && _dayNightSetpointMapper.ContainsKey(CONTROLLER_KEY))
                {
                    // fall back to controller as last resort
                    settings = _dayNightSetpointMapper[CONTROLLER_KEY];
                }

                // Each collected model becomes one time-series entry. A missing active start falls
                // back to DateTimeProvider.EpochStartDateTime, and a missing end falls back to ten
                // years from now.
                foreach (var entity in settings)
                {
                    results.Add(new MemoryTimeSeriesSetpoint()
                    {
                        DayStart = entity.StartTime,
                        DayEnd = entity.EndTime,
                        SetpointStartTime = entity.ActiveStartTime ?? DateTimeProvider.EpochStartDateTime,
                        SetpointEndTime = entity.ActiveEndTime ?? DateTime.UtcNow.AddYears(10)
                    });
                }
            }

            return results;
        }
        
        /// <summary>
        /// Copies the device's own throttle, BACnet value, option and device, then overrides them
        /// from the model only when the device names a setpoint and a model is given.
        /// </summary>
        public MemoryRuleDeviceSetpoint CreateRuleDevice(RuleDevice ruleDevice, SetpointConfigurationModel setting)
        {
            var retVal = new MemoryRuleDeviceSetpoint()
            {
                Throttle = ruleDevice.Throttle,
                BacnetValue = ruleDevice.BacnetValue,
                SetPointOptions = ruleDevice.SetpointOption,
                Device = ruleDevice.Device
            };
            
            if (SetPointExtensions.HasSetpoint(ruleDevice.SetpointOption) && setting != null)
            {
                if (ruleDevice.SetpointOption == SetpointVariables.Throttle)
                {
                    var value =  setting.GetValueBySetpoint(SetpointVariables.Throttle);
                    
                    // Scales the device throttle as a fraction of the model value. For example, a
                    // throttle of 80 with a model value of 50 gives 80 / 100 * 50 = 40. The cast
                    // to byte drops any fractional part.
                    var throttle = (decimal)ruleDevice.Throttle / 100 * (value ?? 1);
                    retVal.Throttle = (byte)throttle;
                }
                else
                {
                    // For any non-throttle option, the model value is converted from the option's
                    // default unit to the unit of the device's BACnet device. The result is
                    // written only when both the value and the unit are present; otherwise the
                    // copied BacnetValue stays.
                    var value = setting.GetValueBySetpoint(ruleDevice.SetpointOption!.Value);
                    var fromUom = ruleDevice?.Device?.BacnetDevice?.UnitOfMeasure;

                    if (value.HasValue && fromUom.HasValue)
                    {
                        var result = SensorReadingConverter.ConvertToSpecificUom(
                            value.Value, 
                            ruleDevice.SetpointOption.Value.SetpointDefaultUOM(),
                            fromUom.Value,
                            ruleDevice.SetpointOption.Value.SetpointDefaultDataPointMetric());

                        retVal.BacnetValue = result.ToString();
                    }
                }

                // The offset applies after either branch, and only when BacnetValue parses as a
                // decimal. For example, "21.5" with an offset of 0.5 becomes "22.0". A non-numeric
                // value is left unchanged.
                if (ruleDevice.SetpointOffset.HasValue)
                {
                    if (decimal.TryParse(retVal.BacnetValue, out var result))
                    {
                        result += ruleDevice.SetpointOffset.Value;
                        retVal.BacnetValue = result.ToString();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns (trigger value, reset value) in outputUOM. outputUOM must be non-null, because
        /// .Value throws otherwise.
        /// </summary>
        public Tuple<decimal, decimal> GetRange(
            SetpointVariables setpointType,
            ComparisonType compare,
            decimal setpointValue,
            decimal deadband,
            decimal offset,
            UnitOfMeasure? outputUOM)
        {
            var value = SensorReadingConverter.ConvertToSpecificUom(
                setpointValue, 
                setpointType.SetpointDefaultUOM(), 
                outputUOM.Value,
                setpointType.SetpointDefaultDataPointMetric());
            
            decimal value1, value2;

            // For GreaterThan, the trigger sits a deadband above the value and the reset sits a
            // deadband below it, with the offset added to both. For example, value 22, deadband 1
            // and offset 0.5 give (23.5, 21.5).
            if (compare == ComparisonType.GreaterThan)
            {
                value1 = value + deadband + offset;
                value2 = value - deadband + offset;
            }
            else
            {
                // Any other comparison mirrors this, so the same inputs give (21.5, 22.5), placing
                // the trigger below the value and the reset above it.
                value1 = value - deadband + offset;
                value2 = value + deadband + offset;
            }

            return Tuple.Create(value1, value2);
        }
    }
