/*
 * Serializes one module's controller configuration into a FlatBuffers buffer.
 * CreateFlatBuffersModule stores the caller's builder in a field that the private helpers write
 * through. It then builds every child string, table and vector (sensors, devices, active
 * schedules, sensor triggers, timers, manual tasks, motor control and BACnet gateway) before the
 * module table, because a FlatBuffers table can only point at objects already written. Rule
 * helpers return null when a rule has neither devices nor a dosing recipe, and those nulls are
 * dropped when the vectors are made. Blueprint data from the setpoint service can replace rule
 * times, thresholds and throttles, and Finish seals the buffer with the module as root.
 */
using Google.FlatBuffers;
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Operational.Setpoint;
using Elnorex.Services.ObjectMapping.Native;
using Elnorex.Models.FlatBuffers.v3.Module;
using Device = Elnorex.Models.Operational.Device;
using DeviceSchedule = Elnorex.Models.Operational.DeviceSchedule;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;
using DeviceTimer = Elnorex.Models.Operational.DeviceTimer;
using RuleGroup = Elnorex.Models.Operational.RuleGroup;
using Sensor = Elnorex.Models.Operational.Sensor;
using Module = Elnorex.Models.Operational.Module;
using ManualTask = Elnorex.Models.Operational.ManualTask;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;

namespace Elnorex.Services.ObjectMapping.v3
{
    public class FlatBuffersModelFactoryV3
    {
        /// <summary>
        /// Set at the start of each CreateFlatBuffersModule call. It refers to the same builder as
        /// the flatBuffersBuilder parameters the helpers receive, so either can be used.
        /// </summary>
        private FlatBufferBuilder _flatBuffersBuilder;

        /// <summary>
        /// ruleGroups may be null, which yields empty rule vectors. setpointService is called for
        /// every included sensor, so it has to be a usable instance. The builder is finished at the
        /// end, so it holds this module as its root.
        /// </summary>
        public void CreateFlatBuffersModule(FlatBufferBuilder flatBuffersBuilder, int containerId, ICollection<RuleGroup> ruleGroups, Module module, BlueprintServiceFactory setpointService)
        {
            // This must come before the sensor and device queries below, because their helpers
            // write through the field.
            _flatBuffersBuilder = flatBuffersBuilder;

            // When the module sits in the requested container, its own product type is kept. For
            // example, module.ContainerId 5 with containerId 5 keeps the type, while containerId 7
            // sends Logic.
            var productType = (containerId == module.ContainerId) ? module.ProductType : ProductType.Logic;
            // ToArray runs the lazy query at once, so each sensor table is written now, before the
            // module table starts, and not later while the module's arguments are being built.
            var sensors = module.Sensors.Where(s => includeInControllerConfig(s) && !s.IsDeleted())
                .Select(s => createSensor(flatBuffersBuilder, s, setpointService)).ToArray();
            var devices = module.Devices.Where(d => !d.IsDeleted()).Select(d => createDevice(flatBuffersBuilder, d)).ToArray();
            // These empty arrays stand when ruleGroups is null, giving empty vectors in the
            // module.
            Offset<fbSchedule>?[] schedules = new Offset<fbSchedule>?[0];
            Offset<fbSensorTrigger>?[] sensorTriggers = new Offset<fbSensorTrigger>?[0];
            Offset<fbTimer>?[] timers = new Offset<fbTimer>?[0];
            Offset<fbManualTask>?[] manualTasks = new Offset<fbManualTask>?[0];
            // Stays the default zero offset unless the module has motor control.
            Offset<fbMotorControlDevice> openDeviceOffset = default;
            Offset<fbMotorControlDevice> closeDeviceOffset = default;
            // Soft-deleted child modules are skipped, but linked modules below are taken without
            // that filter.
            var childAggregateModules = module.ChildAggregateModules.Where(m => !m.DeleteTimestamp.HasValue)
                .Select(m => m.SerialNumber).Select(_flatBuffersBuilder.CreateString).ToArray();
            Offset<fbBacnetGateway> bacnetGatewayOffset = default;
            var linkedModules = module.LinkedModules.Select(m => m.SerialNumber).Select(_flatBuffersBuilder.CreateString).ToArray();

            var vendorProductName = module.VendorProductName == null ? "" : module.VendorProductName;
            // With no thermostat source, the sensor enum is 0, the serial is empty and the product
            // type is its default.
            ParticleSensor thermostateSourceSensor = module.ThermostatSourceSensor == null ? 0 : module.ThermostatSourceSensor.ParticleSensor;
            var thermostateSourceModuleSerialNumber = module.ThermostatSourceSensor == null ? "" : module.ThermostatSourceSensor.Module.SerialNumber;
            var thermostateSourceModuleProductType = module.ThermostatSourceSensor == null ? default(ProductType) : module.ThermostatSourceSensor.Module.ProductType;

            // Only rules for which IsRuleActive holds are serialized. Each helper may return null,
            // and those nulls are removed when the vectors are created.
            if (ruleGroups != null)
            {
                // Don't include in this list device schedules that are not currently in effect. i.e. TimeSinceActive is nil and Schedule IsActive option is set to false.

                schedules = ruleGroups.SelectMany(g => g.DeviceSchedules).Where(s => s.IsRuleActive()).Select(s => createSchedule(module, s, setpointService)).ToArray();

                sensorTriggers = ruleGroups.SelectMany(g => g.DeviceSensorTriggers).Where(t => t.IsRuleActive()).Select(t => createSensorTrigger(module, t, setpointService)).ToArray();

                timers = ruleGroups.SelectMany(g => g.DeviceTimers).Where(s => s.IsRuleActive()).Select(t => createTimer(module, t, setpointService)).ToArray();

                manualTasks = ruleGroups.SelectMany(g => g.ManualTasks).Where(s => s.IsRuleActive()).Select(t => createManualTask(module, t)).ToArray();
            }
            
            if (module.MotorControl != null)
            {
                // Each duration is sent in whole seconds, truncated.
                openDeviceOffset = createMotorControlDevice(module.MotorControl.OpenDevice, module.MotorControl.OpenDuration);
                closeDeviceOffset = createMotorControlDevice(module.MotorControl.CloseDevice, module.MotorControl.CloseDuration);
            }

            if (module.BacnetGateway != null)
            {
                bacnetGatewayOffset = createBacnetGateway(flatBuffersBuilder, module.BacnetGateway);
            }

            // C# evaluates all arguments left to right before CreatefbModule runs, so every string
            // and vector in this list is complete before the module table is started. Null rule
            // offsets are filtered out here. A null FlowRatePulsesPerGallon becomes 0.
            var offset3 = fbModule.CreatefbModule(_flatBuffersBuilder, (fbProductType)productType,
                _flatBuffersBuilder.CreateString(module.Container.DeviceId), _flatBuffersBuilder.CreateString(module.SerialNumber),
                module.ExpansionIndex.GetValueOrDefault(),
                fbModule.CreateSensorsVector(_flatBuffersBuilder, sensors),
                fbModule.CreateDevicesVector(_flatBuffersBuilder, devices),
                fbModule.CreateSchedulesVector(_flatBuffersBuilder, schedules.Where(s => s.HasValue).Select(s => s.Value).ToArray()),
                fbModule.CreateSensorTriggersVector(_flatBuffersBuilder, sensorTriggers.Where(s => s.HasValue).Select(s => s.Value).ToArray()),
                fbModule.CreateTimersVector(_flatBuffersBuilder, timers.Where(s => s.HasValue).Select(s => s.Value).ToArray()),
                openDeviceOffset,
                closeDeviceOffset,
                fbModule.CreateChildAggregateModulesVector(_flatBuffersBuilder, childAggregateModules),
                fbModule.CreateManualTasksVector(_flatBuffersBuilder, manualTasks.Where(s => s.HasValue).Select(s => s.Value).ToArray()),
                bacnetGatewayOffset,
                (ushort)(module.FlowRatePulsesPerGallon ?? 0),
                fbModule.CreateLinkedModulesVector(flatBuffersBuilder, linkedModules), (fbPumpType)module.PumpType,
                (fbGrowMedium) module.GrowMedium,
                (fbSoilEcType)module.SoilECType, (byte) module.LightMakeModel,
                _flatBuffersBuilder.CreateString(vendorProductName),
                (fbParticleSensor) thermostateSourceSensor,
                (fbProductType)thermostateSourceModuleProductType,
                _flatBuffersBuilder.CreateString(thermostateSourceModuleSerialNumber),
                (byte)module.DisplayUnitId
            );


            // Marks the module table as the buffer root. No more objects can be added to this
            // buffer afterwards.
            _flatBuffersBuilder.Finish(offset3.Value);
        }

        /// <summary>
        /// The checks stop at the first match: temperature sensors always pass. Otherwise a sensor
        /// passes if it has a non-deleted room in its module's container, if
        /// IncludeInControllerConfig(true, true) holds, or if its BACnet sensor has a non-blank
        /// name.
        /// </summary>
        private static bool includeInControllerConfig(Sensor sensor)
        {
            if (sensor.ParticleSensor.IsTemperatureSensor())
            {
                return true;
            }

            if (sensor.Rooms.Any(r => r.ContainerId == sensor.Module.ContainerId && !r.DeleteTimestamp.HasValue))
            {
                return true;
            }

            if (sensor.IncludeInControllerConfig(true, true) || !string.IsNullOrWhiteSpace(sensor.BacnetSensor?.Name))
            {
                return true;
            }

            return false;
        }

        private static Offset<fbBacnetGateway> createBacnetGateway(FlatBufferBuilder flatBuffersBuilder, BacnetGateway bacnetGateway)
        {
            // Strips the prefix text, splits on commas and parses each trimmed piece. For example,
            // "bacnet_device_12, bacnet_device_7" gives "12, 7" and then [12, 7]. Empty pieces are
            // dropped, and a piece that is not numeric makes int.Parse throw.
            var deviceIds = bacnetGateway.DeviceIds.Replace("bacnet_device_", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s.Trim())).ToArray();

            // The raw DeviceIds string is stored alongside the parsed vector. Null address,
            // username or password becomes an empty string.
            var fbString = fbBacnetGateway.CreatefbBacnetGateway(flatBuffersBuilder,
                flatBuffersBuilder.CreateString(bacnetGateway.IpAddress??String.Empty),
                flatBuffersBuilder.CreateString(bacnetGateway.DeviceIds),
                flatBuffersBuilder.CreateString(bacnetGateway.Username??string.Empty),
                flatBuffersBuilder.CreateString(bacnetGateway.Password??string.Empty),
                fbBacnetGateway.CreateDeviceIdsVector(flatBuffersBuilder, deviceIds)
                );
            return fbString;
        }

        private Offset<fbDevice> createDevice(FlatBufferBuilder flatBuffersBuilder, Device device)
        {
            var deviceSourceSensor = device.BacnetDevice?.SourceSensor;
            var sourceSensorSerialNumber = deviceSourceSensor?.Module.SerialNumber ?? string.Empty;
            var sourceSensor = deviceSourceSensor?.ParticleSensor ?? 0;
            // The cast truncates the seconds, so 90.7 s gives 90. No BACnet device or no frequency
            // gives null, which is sent as 0.
            var sourceSensorUpdateFrequency = (int?)device.BacnetDevice?.SourceSensorUpdateFrequency?.TotalSeconds;
            // A device's own voltage overrides the container-wide value.
            var minLightingVoltage = device.MinimumLightingVoltage ?? device.Module.Container.MinimumLightingVoltage;
            var inactiveLightingVoltage = device.InactiveLightingVoltage ?? device.Module.Container.InactiveLightingVoltage;
            // The first non-deleted room in the module's container is used, and its id is sent.
            // With no such room, 0 is sent.
            var room = device.Rooms.FirstOrDefault(r => r.ContainerId == device.Module.ContainerId && !r.DeleteTimestamp.HasValue);

            // Voltages are sent as tenths in a byte, so 1.5 becomes 15. Values above 25.5 do not
            // fit a byte.
            return fbDevice.CreatefbDevice(_flatBuffersBuilder, (fbParticleDevice)device.ParticleDevice, (fbDeviceType)device.DeviceType,
                device.DosingRatio ?? 0, flatBuffersBuilder.CreateString(device.BacnetDevice?.Name ?? string.Empty),
                flatBuffersBuilder.CreateString(sourceSensorSerialNumber), (fbParticleSensor)sourceSensor, sourceSensorUpdateFrequency ?? 0, (fbInterfaceType)device.InterfaceType,
                (fbSolutionType)device.SolutionType, (byte)(minLightingVoltage * 10),
                (byte)(inactiveLightingVoltage * 10),
                room?.Id ?? 0);
        }

        /// <summary>
        /// Returns null when the task has no devices and no dosing recipe applies. The rule devices
        /// get no setpoint service, so their throttle and BACnet value are taken as stored.
        /// </summary>
        private Offset<fbManualTask>? createManualTask(Module module, ManualTask manualTask)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, manualTask)
                .Select(x => createRuleDevice(x, manualTask.RuleGroupId)).ToArray();

            var dosingRecipeIdForRule = RuleDeviceFactory.GetDosingRecipeIdForRule(module, manualTask.RuleGroup, manualTask.DosingRecipe);
            if (ruleDevices.Any() == false && !dosingRecipeIdForRule.HasValue)
            {
                return null;
            }

            // The schedule type's rule-device vector helper is reused for the task's devices.
            return fbManualTask.CreatefbManualTask(_flatBuffersBuilder, manualTask.Id,
                fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices), dosingRecipeIdForRule ?? 0, manualTask.DosingRecipeId ?? 0);
        }

        /// <summary>
        /// Identifies the device by its module's serial number plus its port enum. The duration is
        /// truncated to whole seconds.
        /// </summary>
        private Offset<fbMotorControlDevice> createMotorControlDevice(Device device, TimeSpan duration)
        {
            return fbMotorControlDevice.CreatefbMotorControlDevice(_flatBuffersBuilder,
                _flatBuffersBuilder.CreateString(device.Module.SerialNumber), (fbParticleDevice)device.ParticleDevice,
                (uint)duration.TotalSeconds);
        }

        /// <summary>
        /// Throttle and BACnet value come from the rule device. When a service is given and the
        /// rule device has a setpoint option, both are replaced by the blueprint-derived values.
        /// Nulls are sent as 0 and an empty string.
        /// </summary>
        private Offset<fbRuleDevice> createRuleDevice(RuleDevice ruleDevice, int ruleGroupId, BlueprintServiceFactory setpointService = null)
        {
            var device = ruleDevice.Device;
            var bacnetVal = ruleDevice.BacnetValue;
            byte? throttle = ruleDevice.Throttle;
            if (setpointService != null && ruleDevice.SetpointOption.HasSetpoint())
            {
                SetpointConfigurationModel configValues = setpointService.GetSetpointConfigValues(ruleGroupId);
                MemoryRuleDeviceSetpoint memoryRuleDeviceSetpoint = setpointService.CreateRuleDevice(ruleDevice, configValues);   
                bacnetVal = memoryRuleDeviceSetpoint.BacnetValue;
                throttle = memoryRuleDeviceSetpoint.Throttle;
            }

            return fbRuleDevice.CreatefbRuleDevice(_flatBuffersBuilder, (fbParticleDevice)device.ParticleDevice,
                throttle ?? 0,
                _flatBuffersBuilder.CreateString(bacnetVal ?? string.Empty), ruleDevice.IsDeviceOverride);
        }

        /// <summary>
        /// Returns null when there are no devices and no dosing recipe. setpointService is
        /// dereferenced without a null check, so it must be supplied.
        /// </summary>
        private Offset<fbSchedule>? createSchedule(Module module, DeviceSchedule schedule, BlueprintServiceFactory setpointService)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, schedule);
            var dosingRecipeIdForRule = RuleDeviceFactory.GetDosingRecipeIdForRule(module, schedule.RuleGroup, schedule.DosingRecipe);
            if (ruleDevices.Any() == false && !dosingRecipeIdForRule.HasValue)
            {
                return null;
            }

            TimeSpan startTime = schedule.StartTime;
            TimeSpan endTime = schedule.EndTime;
            var throttleFadeIn = schedule.ThrottleFadeIn;
            var throttleFadeOut = schedule.ThrottleFadeOut;

            var scheduleSetpoints = new List<MemoryScheduleSetpoint>();
            // Blueprint setpoints are only produced when the rule group has a blueprint. Otherwise
            // the vector is empty.
            if (setpointService.HasBlueprint(schedule.RuleGroupId))
            {
                scheduleSetpoints = setpointService.CreateSchedule(schedule, ruleDevices).ToList();
            }
            // Soil EC by day takes its window from the blueprint config. Min uses start to end
            // with the config ramp times, while Max uses the reversed window, end to start, with
            // no fades. If the config is null, the schedule's own times are kept.
            if ((schedule.SetpointOption == SetpointVariables.MinSoilECByDay) || (schedule.SetpointOption == SetpointVariables.MaxSoilECByDay)){
                SetpointConfigurationModel configValues = setpointService.GetSetpointConfigValues(schedule.RuleGroupId);
                
                if (configValues != null)
                {
                    startTime = schedule.SetpointOption == SetpointVariables.MinSoilECByDay ? configValues.StartTime : configValues.EndTime;
                    endTime = schedule.SetpointOption == SetpointVariables.MinSoilECByDay ? configValues.EndTime : configValues.StartTime;
                    throttleFadeIn = schedule.SetpointOption == SetpointVariables.MinSoilECByDay ? configValues.RampUpTime : 0;
                    throttleFadeOut = schedule.SetpointOption == SetpointVariables.MinSoilECByDay ? configValues.RampDownTime : 0;
                }
            }

            // Times are sent as seconds since midnight, so 06:30 gives 23400. Schedule setpoints
            // are built with their own RuleDevices subset.
            return fbSchedule.CreatefbSchedule(_flatBuffersBuilder, fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices.Select(x => createRuleDevice(x, schedule.RuleGroupId, setpointService)).ToArray()),
                dosingRecipeIdForRule ?? 0, (fbDayOfWeek)schedule.DaysOfWeek, (int)startTime.TotalSeconds, (int)endTime.TotalSeconds, throttleFadeIn ?? 0, throttleFadeOut ?? 0, schedule.DosingRecipeId ?? 0, schedule.Id,
                fbSchedule.CreateSetpointsVector(_flatBuffersBuilder, scheduleSetpoints.Select(x => SetpointFactory.CreateSchedule(_flatBuffersBuilder, x, schedule, x.RuleDevices)).ToArray()));
        }

        /// <summary>
        /// Pairs the setpoint start as a Unix timestamp with the day start as whole seconds.
        /// </summary>
        private Offset<fbDailyLightIntegralResetTime> createDailyLightIntegralResetTime(FlatBufferBuilder flatBuffersBuilder, DateTime setpointStartTimestamp, TimeSpan dayStartTime)
        {
            return fbDailyLightIntegralResetTime.CreatefbDailyLightIntegralResetTime(flatBuffersBuilder, DateTimeProvider.GetUnixTimestamp(setpointStartTimestamp), (uint)dayStartTime.TotalSeconds);
        }

        private Offset<fbSensor> createSensor(FlatBufferBuilder flatBuffersBuilder, Sensor sensor, BlueprintServiceFactory setpointService)
        {
            // Only aggregate sources that have a serial number and are not soft-deleted are
            // listed.
            var aggregateFromSensors = sensor.AggregateFromSensors.Where(s =>
                s.AggregateFromSensor.SerialNumber != null && !s.DeleteTimestamp.HasValue).Select(s => s.AggregateFromSensor.SerialNumber).Select(_flatBuffersBuilder.CreateString).ToArray();

            var room = sensor.Rooms.FirstOrDefault(r => r.ContainerId == sensor.Module.ContainerId && !r.DeleteTimestamp.HasValue);

            // Each time series entry from the service becomes one DLI reset time.
            var timeSeriesSetpoints = setpointService.CreateTimeSeries(sensor).Select(t => createDailyLightIntegralResetTime(flatBuffersBuilder, t.SetpointStartTime, t.DayStart)).ToArray();

            // Missing calibration numbers are sent as 0. A missing unit of measure or data point
            // metric is sent as byte.MaxValue (255), so it stays distinct from a real value 0.
            return fbSensor.CreatefbSensor(_flatBuffersBuilder, (fbParticleSensor)sensor.ParticleSensor,
                sensor.CalibrationSlope2 ?? 0, sensor.CalibrationSlope ?? 0, sensor.CalibrationIntercept ?? 0, (byte?)sensor.CalibrationUnitOfMeasure ?? byte.MaxValue, (byte?)sensor.CalibrationDataPointMetric ?? byte.MaxValue,
                flatBuffersBuilder.CreateString(sensor.BacnetSensor?.Name ?? string.Empty), sensor.CalibrationTemperature ?? 0, sensor.BacnetSensor?.SupportsCovSubscription ?? false, flatBuffersBuilder.CreateString(sensor.SerialNumber ?? string.Empty),
                fbSensor.CreateAggregateFromSensorsVector(_flatBuffersBuilder, aggregateFromSensors), (fbUniversalInputType)sensor.UniversalInputType, (fbGrowMedium)sensor.GrowMedium, (fbSoilEcType)sensor.SoilECType, fbSensor.CreateDliResetTimesVector(flatBuffersBuilder, timeSeriesSetpoints), room?.Id ?? 0);
        }

        /// <summary>
        /// Returns null when there are no devices and no dosing recipe. Thresholds and the time
        /// window may be replaced from the rule group's blueprint before serialization.
        /// </summary>
        private Offset<fbSensorTrigger>? createSensorTrigger(Module module, DeviceSensorTrigger sensorTrigger, BlueprintServiceFactory setpointService)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, sensorTrigger);
            var dosingRecipeIdForRule = RuleDeviceFactory.GetDosingRecipeIdForRule(module, sensorTrigger.RuleGroup, sensorTrigger.DosingRecipe);
            if (ruleDevices.Any() == false && !dosingRecipeIdForRule.HasValue)
            {
                return null;
            }

            // Unset states are sent as -1, which the later sbyte cast keeps.
            var waitForState = sensorTrigger.WaitForState ?? -1;
            var onResetState = sensorTrigger.OnResetState ?? -1;
            var onEndTimeState = sensorTrigger.OnEndTimeState ?? -1;
            // A serial number that is not numeric leaves sensorSerialNumber at 0, since TryParse
            // sets it to 0 on failure.
            Int32.TryParse(sensorTrigger.Sensor.SerialNumber, out int sensorSerialNumber);
            var sensorTriggerSetpoints = new List<MemorySensorTriggerSetpoint>();
            
            // Item1 is the trigger value and Item2 the reset threshold. A blueprint range below
            // can replace both.
            var values = Tuple.Create(sensorTrigger.Value, sensorTrigger.ResetThreshold);
            if (setpointService.HasBlueprint(sensorTrigger.RuleGroupId))
            {
                sensorTriggerSetpoints = setpointService.CreateFromSensorTrigger(sensorTrigger, ruleDevices).ToList();
            }
            if (sensorTrigger.SetpointOption.HasSetpoint())
            {
                var configValues = setpointService.GetSetpointConfigValues(sensorTrigger.RuleGroupId);
                
                if (configValues != null)
                {
                    // The config's value for this setpoint takes priority, and the trigger's own
                    // Value is used only when the config has none. GetRange then derives both
                    // thresholds from it, the comparison type, deadband, offset and unit.
                    var setpointValue = configValues.GetValueBySetpoint(sensorTrigger.SetpointOption.Value) ?? sensorTrigger.Value;
                    
                    values = setpointService.GetRange((SetpointVariables) sensorTrigger.SetpointOption, sensorTrigger.ComparisonType, setpointValue, 
                        sensorTrigger.Deadband, sensorTrigger.SetPointOffset, sensorTrigger.Sensor.UnitOfMeasure);
                }
            }
            
            if (sensorTrigger.DayNightOption.IsDayOrNight() && sensorTrigger.RuleGroup.RoomId != null)
            {
                var blueprint = setpointService.GetSetpointConfigValues(sensorTrigger.RuleGroupId);

                if (blueprint != null)
                {
                    var dayNightOption = sensorTrigger.DayNightOption;

                    // This writes to the passed trigger object itself, which then reports Always
                    // and carries a fixed window. Day runs from blueprint start to end, and Night
                    // from end to start. The serialized option is therefore Always.
                    sensorTrigger.DayNightOption = DayNightOption.Always;
                    sensorTrigger.StartTime = (dayNightOption == DayNightOption.Day)? blueprint.StartTime:blueprint.EndTime;
                    sensorTrigger.EndTime = (dayNightOption == DayNightOption.Day) ? blueprint.EndTime : blueprint.StartTime;
                }
            }

            // Durations and times are sent as whole seconds, with 0 when null. Trigger setpoints
            // receive the full ruleDevices list, unlike schedules and timers, which pass each
            // setpoint's own subset.
            return fbSensorTrigger.CreatefbSensorTrigger(_flatBuffersBuilder,
                fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder,
                    ruleDevices.Select(x => createRuleDevice(x, sensorTrigger.RuleGroupId, setpointService)).ToArray()),
                dosingRecipeIdForRule??default, (fbDayNightOption) sensorTrigger.DayNightOption,
                _flatBuffersBuilder.CreateString(sensorTrigger.Sensor.Module.SerialNumber),
                (fbParticleSensor) sensorTrigger.Sensor.ParticleSensor,
                (fbComparisonType) sensorTrigger.ComparisonType, (float) values.Item1, (float) values.Item2,
                (int) (sensorTrigger.MinimumDuration ?? new TimeSpan(0)).TotalSeconds,
                (int) (sensorTrigger.MinRunDuration ?? new TimeSpan(0)).TotalSeconds,
                (int) (sensorTrigger.MaxRunDuration ?? new TimeSpan(0)).TotalSeconds,
                sensorTrigger.MaxRunForceOff ?? false, (int) (sensorTrigger.StartTime ?? new TimeSpan(0)).TotalSeconds,
                (int) (sensorTrigger.EndTime ?? new TimeSpan(0)).TotalSeconds,
                sensorTrigger.IsOverride, sensorTrigger.IsProportionalControl, sensorTrigger.PropControlStartingThrottle ?? 0,
                (int?) sensorTrigger.PropControlRefreshRate?.TotalSeconds ?? 0, sensorTrigger.DosingRecipeId ?? 0,
                (sbyte) waitForState, (sbyte) onResetState, (sbyte) onEndTimeState,
                (int) (sensorTrigger.Frequency ?? new TimeSpan(0)).TotalSeconds,
                (int) (sensorTrigger.Duration ?? new TimeSpan(0)).TotalSeconds, sensorSerialNumber, sensorTrigger.IsAdaptiveLightDimming,
                sensorTrigger.Id,
                fbSensorTrigger.CreateSetpointsVector(_flatBuffersBuilder, sensorTriggerSetpoints.Select(x => SetpointFactory.CreateTrigger(_flatBuffersBuilder, x, sensorTrigger, ruleDevices)).ToArray()));
        }

        /// <summary>
        /// Returns null when there are no devices and no dosing recipe. Blueprint setpoints are
        /// only produced for rule groups that have a blueprint.
        /// </summary>
        private Offset<fbTimer>? createTimer(Module module, DeviceTimer timer, BlueprintServiceFactory setpointService)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, timer);
            var dosingRecipeIdForRule = RuleDeviceFactory.GetDosingRecipeIdForRule(module, timer.RuleGroup, timer.DosingRecipe);
            if (ruleDevices.Any() == false && !dosingRecipeIdForRule.HasValue)
            {
                return null;
            }

            IEnumerable<MemoryTimerSetpoint> timerSetpoints = new List<MemoryTimerSetpoint>();
            if (setpointService.HasBlueprint(timer.RuleGroupId))
            {
                timerSetpoints = setpointService.CreateFromTimer(timer, ruleDevices).ToList();
            }
            
            // ----------The following code makes the timer dependent from the photoperiods when the option DayNightOption is selected

            if (timer.DayNightOption.IsDayOrNight() && timer.RuleGroup.RoomId != null)
            {
                var blueprint = setpointService.GetSetpointConfigValues(timer.RuleGroupId);
                if (blueprint != null)
                {
                    var dayNightOption = timer.DayNightOption;

                    // Like sensor triggers, this changes the passed timer object itself, so it is
                    // serialized as Always with the window taken from the blueprint. Night uses
                    // the reversed window.
                    timer.DayNightOption = DayNightOption.Always;
                    timer.StartTime = (dayNightOption == DayNightOption.Day) ? blueprint.StartTime : blueprint.EndTime;
                    timer.EndTime = (dayNightOption == DayNightOption.Day) ? blueprint.EndTime : blueprint.StartTime;
                }
            }
            
            // The start timestamp goes out as Unix time and the other values as whole seconds. For
            // example, a 15-minute frequency gives 900, and a null start, end or sync time gives
            // 0.
            return fbTimer.CreatefbTimer(_flatBuffersBuilder,
                fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices.Select(x => createRuleDevice(x, timer.RuleGroupId, setpointService)).ToArray()),
                dosingRecipeIdForRule??default, (fbDayNightOption)timer.DayNightOption, DateTimeProvider.GetUnixTimestamp(timer.StartTimestamp), 
                (int) (timer.StartTime ?? new TimeSpan(0)).TotalSeconds,
                (int) (timer.EndTime ?? new TimeSpan(0)).TotalSeconds,
                (int) timer.Frequency.TotalSeconds,
                (int) timer.Duration.TotalSeconds,
                (int) (timer.SyncTime ?? new TimeSpan(0)).TotalSeconds,
                timer.DosingRecipeId ?? 0, timer.Id,
                fbTimer.CreateSetpointsVector(_flatBuffersBuilder, timerSetpoints.Select(x => SetpointFactory.CreateTimer(_flatBuffersBuilder, x, timer, x.RuleDevices)).ToArray()));
        }
    }
}
