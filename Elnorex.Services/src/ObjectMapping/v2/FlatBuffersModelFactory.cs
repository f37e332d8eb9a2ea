/*
 * Serializes one module's controller configuration into a FlatBuffers buffer: its sensors,
 * devices, motor control, BACnet gateway, child and linked modules, and the active rules of the
 * given rule groups. CreateFlatBuffersModule is the entry point. It builds every nested string,
 * table and vector first, then the module table, and then calls Finish, so the finished bytes stay
 * in the builder that was passed to the constructor. The rule builders return null when a rule
 * resolves to neither rule devices nor a dosing recipe, and those nulls are dropped before the
 * vectors are written. When a setpoint service is present, it is called for schedules, timers,
 * sensor triggers and each rule device before their values are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.FlatBuffers;
using Elnorex.Models.Operational;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;
using FBSchedule = Google.FlatBuffers.Offset<Elnorex.Models.FlatBuffers.v2.Module.fbSchedule>;
using FBSensorTrigger = Google.FlatBuffers.Offset<Elnorex.Models.FlatBuffers.v2.Module.fbSensorTrigger>;
using FBTimer = Google.FlatBuffers.Offset<Elnorex.Models.FlatBuffers.v2.Module.fbTimer>;

namespace Elnorex.Services.ObjectMapping.v2
{
    public class FlatBuffersModelFactory
    {
        /// <summary>
        /// Every create method writes into this one builder. The offsets they return only have
        /// meaning inside it, so they must not be mixed with another builder.
        /// </summary>
        private readonly FlatBufferBuilder _flatBuffersBuilder;
        /// <summary>
        /// May be null. Every use is guarded, so without it the setpoint updates are skipped and
        /// the stored rule values are written unchanged.
        /// </summary>
        private readonly IDeviceApiSetpointService _setpointService;

        public FlatBuffersModelFactory(FlatBufferBuilder flatBuffersBuilder, IDeviceApiSetpointService setpointService)
        {
            _flatBuffersBuilder = flatBuffersBuilder;
            _setpointService = setpointService;
        }
        /// <summary>
        /// Gives the caller the builder that holds the finished buffer once CreateFlatBuffersModule
        /// has returned.
        /// </summary>
        public Google.FlatBuffers.FlatBufferBuilder Builder
        {
            get { return _flatBuffersBuilder; }
        }

        /// <summary>
        /// Adds the module's table and calls Finish with it as the root. ruleGroups may be null,
        /// which gives empty schedule, trigger, timer and manual task vectors.
        /// </summary>
        public void CreateFlatBuffersModule(int containerId, ICollection<RuleGroup> ruleGroups, Module module)
        {
            // The module keeps its own product type only when it sits in the requested container.
            // For example, with containerId 7 and module.ContainerId 9, the product type is
            // written as Other.
            var productType = containerId == module.ContainerId 
                ? module.ProductType 
                : ProductType.Other;

            // A sensor is written only if it is not deleted and either counts for controller
            // config or carries a BACnet sensor name. ToArray creates the sensor tables now, which
            // is required because FlatBuffers children must exist before the module table is
            // started.
            var fbSensors = module.Sensors
                .Where(s => includeInControllerConfig(s) && !s.IsDeleted())
                .Select(s => createSensor(_flatBuffersBuilder, s)).ToArray();

            var fbDevices = module.Devices
                .Where(d => !d.IsDeleted())
                .Select(d => createDevice(_flatBuffersBuilder, d)).ToArray();

            // These empty arrays stand in for the rule vectors when ruleGroups is null. The
            // entries are nullable because each rule builder returns null for a rule that has
            // nothing to drive.
            var fbSchedules = new FBSchedule?[0];
            var fbSensorTriggers = new FBSensorTrigger?[0];
            var fbTimers = new FBTimer?[0];
            var fbManualTasks = new Offset<Models.FlatBuffers.v2.Module.fbManualTask>?[0];

            // These stay as default offsets unless the module has motor control.
            var openDevice = default(Offset<Models.FlatBuffers.v2.Module.fbMotorControlDevice>);
            var closeDevice = default(Offset<Models.FlatBuffers.v2.Module.fbMotorControlDevice>);

            // Child aggregate modules with a delete timestamp are skipped. Linked modules below
            // are written without any deletion filter.
            var childAggregates = module.ChildAggregateModules
                .Where(m => !m.DeleteTimestamp.HasValue)
                .Select(m => m.SerialNumber)
                .Select(_flatBuffersBuilder.CreateString)
                .ToArray();

            var bacnetGateway = default(Offset<Elnorex.Models.FlatBuffers.v2.Module.fbBacnetGateway>);
            var linkedModules = module.LinkedModules
                .Select(m => m.SerialNumber)
                .Select(_flatBuffersBuilder.CreateString)
                .ToArray();
            var vendorName = module.VendorProductName ?? "";

            // Without a thermostat source sensor, the particle sensor and product type are written
            // as 0 and the serial as an empty string.
            var thermostatTempSource = module.ThermostatSourceSensor?.ParticleSensor ?? 0;
            var thermostatTempModuleSerial = module.ThermostatSourceSensor?.Module.SerialNumber ?? "";
            var thermostatTempModuleProductType = module.ThermostatSourceSensor?.Module.ProductType ?? 0;

            if (ruleGroups != null)
            {
                // Each rule is only built when IsRuleActive is true. Rules from all groups are
                // flattened into a single list per rule kind.
                fbSchedules = ruleGroups
                    .SelectMany(g => g.DeviceSchedules)
                    .Where(s => s.IsRuleActive())
                    .Select(s => createSchedule(module, s))
                    .ToArray();

                fbSensorTriggers = ruleGroups
                    .SelectMany(g => g.DeviceSensorTriggers)
                    .Where(t => t.IsRuleActive())
                    .Select(t => createSensorTrigger(module, t))
                    .ToArray();

                fbTimers = ruleGroups
                    .SelectMany(g => g.DeviceTimers)
                    .Where(s => s.IsRuleActive())
                    .Select(t => createTimer(module, t))
                    .ToArray();

                fbManualTasks = ruleGroups
                    .SelectMany(g => g.ManualTasks)
                    .Where(s => s.IsRuleActive())
                    .Select(t => createManualTask(module, t))
                    .ToArray();
            }

            if (module.MotorControl != null)
            {
                // The open and close devices each carry their own run duration, which is written
                // in whole seconds.
                openDevice = createMotorControlDevice(module.MotorControl.OpenDevice, module.MotorControl.OpenDuration);
                closeDevice = createMotorControlDevice(module.MotorControl.CloseDevice, module.MotorControl.CloseDuration);
            }

            if (module.BacnetGateway != null)
            {
                bacnetGateway = createBacnetGateway(_flatBuffersBuilder, module.BacnetGateway);
            }

            // C# evaluates arguments left to right, so every string and vector here is created
            // before CreatefbModule starts the table. Null rule offsets are filtered out first,
            // and a null FlowRatePulsesPerGallon is written as 0.
            var fbModule = Elnorex.Models.FlatBuffers.v2.Module.fbModule.CreatefbModule(_flatBuffersBuilder, (Models.FlatBuffers.v2.Module.fbProductType)productType,
                _flatBuffersBuilder.CreateString(module.Container.DeviceId), _flatBuffersBuilder.CreateString(module.SerialNumber),
                module.ExpansionIndex ?? 0, Models.FlatBuffers.v2.Module.fbModule.CreateSensorsVector(_flatBuffersBuilder, fbSensors),
                Models.FlatBuffers.v2.Module.fbModule.CreateDevicesVector(_flatBuffersBuilder, fbDevices),
                Models.FlatBuffers.v2.Module.fbModule.CreateSchedulesVector(_flatBuffersBuilder, fbSchedules.Where(s => s != null).Select(s => s.Value).ToArray()),
                Models.FlatBuffers.v2.Module.fbModule.CreateSensorTriggersVector(_flatBuffersBuilder, fbSensorTriggers.Where(s => s != null).Select(s => s.Value).ToArray()),
                Models.FlatBuffers.v2.Module.fbModule.CreateTimersVector(_flatBuffersBuilder, fbTimers.Where(s => s != null).Select(s => s.Value).ToArray()),
                openDevice, closeDevice,
                Models.FlatBuffers.v2.Module.fbModule.CreateChildAggregateModulesVector(_flatBuffersBuilder, childAggregates),
                Models.FlatBuffers.v2.Module.fbModule.CreateManualTasksVector(_flatBuffersBuilder, fbManualTasks.Where(s => s != null).Select(s => s.Value).ToArray()),
                bacnetGateway, (ushort?)module.FlowRatePulsesPerGallon ?? 0,
                Models.FlatBuffers.v2.Module.fbModule.CreateLinkedModulesVector(_flatBuffersBuilder, linkedModules), (Models.FlatBuffers.v2.Module.fbPumpType)module.PumpType,
                (Models.FlatBuffers.v2.Module.fbGrowMedium)(byte)module.GrowMedium, (Models.FlatBuffers.v2.Module.fbSoilEcType)module.SoilECType,
                (byte)module.LightMakeModel, _flatBuffersBuilder.CreateString(vendorName), (Models.FlatBuffers.v2.Module.fbParticleSensor)(byte)thermostatTempSource,
                (Models.FlatBuffers.v2.Module.fbProductType)thermostatTempModuleProductType, _flatBuffersBuilder.CreateString(thermostatTempModuleSerial), (byte)module.DisplayUnitId);

            // Marks the module table as the buffer root. After this, the buffer in the builder is
            // complete.
            _flatBuffersBuilder.Finish(fbModule.Value);
        }

        /// <summary>
        /// True when the sensor counts for controller config, or when its BACnet sensor name has
        /// any non-blank text. For example, a name of "  " does not qualify.
        /// </summary>
        private static bool includeInControllerConfig(Sensor sensor)
        {
            return sensor.IncludeInControllerConfig(true) || !String.IsNullOrWhiteSpace(sensor.BacnetSensor?.Name);
        }

        private static Offset<Models.FlatBuffers.v2.Module.fbBacnetGateway> createBacnetGateway(FlatBufferBuilder flatBuffersBuilder, BacnetGateway bacnetGateway)
        {
            // Strips the prefix and splits on commas, dropping empty entries, then trims and
            // parses each entry. For example, "bacnet_device_12, bacnet_device_34," gives [12,
            // 34]. Any entry left non-numeric makes int.Parse throw.
            var ids = bacnetGateway.DeviceIds.Replace("bacnet_device_", "").Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s.Trim())).ToArray();
            // The raw DeviceIds string is stored next to the parsed vector. A null address,
            // username or password is written as an empty string.
            return Models.FlatBuffers.v2.Module.fbBacnetGateway.CreatefbBacnetGateway(flatBuffersBuilder,
                flatBuffersBuilder.CreateString(bacnetGateway.IpAddress ?? string.Empty), flatBuffersBuilder.CreateString(bacnetGateway.DeviceIds),
                flatBuffersBuilder.CreateString(bacnetGateway.Username ?? String.Empty), flatBuffersBuilder.CreateString(bacnetGateway.Password ?? String.Empty),
                Models.FlatBuffers.v2.Module.fbBacnetGateway.CreateDeviceIdsVector(flatBuffersBuilder, ids));
        }

        private Offset<Models.FlatBuffers.v2.Module.fbDevice> createDevice(FlatBufferBuilder flatBuffersBuilder, Device device)
        {
            // The thermostat fields come from the device's BACnet source sensor. Without one, the
            // serial is written as empty and the sensor type and update frequency as 0.
            var thermostatTemp = device.BacnetDevice?.SourceSensor;
            var thermostatTempModuleSerial = thermostatTemp?.Module.SerialNumber ?? String.Empty;
            var thermostatTempType = thermostatTemp?.ParticleSensor ?? 0;
            var thermostatUpdateFrequency = device.BacnetDevice?.SourceSensorUpdateFrequency;

            // The update frequency is truncated to whole seconds. For example, 90.7 seconds
            // becomes 90.
            return Models.FlatBuffers.v2.Module.fbDevice.CreatefbDevice(_flatBuffersBuilder, (Models.FlatBuffers.v2.Module.fbParticleDevice)device.ParticleDevice,
                (Models.FlatBuffers.v2.Module.fbDeviceType)device.DeviceType, device.DosingRatio ?? 0,
                flatBuffersBuilder.CreateString(device.BacnetDevice?.Name ?? String.Empty), flatBuffersBuilder.CreateString(thermostatTempModuleSerial),
                (Models.FlatBuffers.v2.Module.fbParticleSensor)thermostatTempType,
                (int?)thermostatUpdateFrequency?.TotalSeconds ?? 0, (Models.FlatBuffers.v2.Module.fbInterfaceType)device.InterfaceType,
                (Models.FlatBuffers.v2.Module.fbSolutionType)device.SolutionType);
        }

        /// <summary>
        /// Returns null when the timer resolves to no rule devices and no dosing recipe. Note that
        /// the rule device tables have already been added to the builder by the time that check
        /// runs.
        /// </summary>
        private FBTimer? createTimer(Module module, DeviceTimer timer)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, timer)
                .Select(x => createRuleDevice(x, timer.RuleGroupId))
                .ToArray();
            var dosingRecipeId = RuleDeviceFactory.GetDosingRecipeIdForRule(module, timer.RuleGroup, timer.DosingRecipe);

            if (!ruleDevices.Any() && !dosingRecipeId.HasValue)
                return null;

            // The service is called before the timer's fields are read for the table below.
            if (_setpointService != null)
            {
                _setpointService.UpdateTimer(timer);
            }

            // Times are written as seconds. For example, a StartTime of 06:30 becomes 23400, and a
            // missing StartTime, EndTime or SyncTime becomes 0. The resolved recipe id and the
            // timer's own DosingRecipeId are stored as separate fields.
            return Models.FlatBuffers.v2.Module.fbTimer.CreatefbTimer(_flatBuffersBuilder, Models.FlatBuffers.v2.Module.fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices),
                dosingRecipeId ?? 0, (Models.FlatBuffers.v2.Module.fbDayNightOption)timer.DayNightOption, DateTimeProvider.GetUnixTimestamp(timer.StartTimestamp), (int)(timer.StartTime?.TotalSeconds ?? 0),
                (int)(timer.EndTime?.TotalSeconds ?? 0), (int)timer.Frequency.TotalSeconds, (int)timer.Duration.TotalSeconds, (int)(timer.SyncTime?.TotalSeconds ?? 0),
                timer.DosingRecipeId ?? 0);
        }

        /// <summary>
        /// Follows the same pattern as the other rule builders, but no setpoint update is made for
        /// manual tasks. The task's Id is written into the table.
        /// </summary>
        private Offset<Models.FlatBuffers.v2.Module.fbManualTask>? createManualTask(Module module, ManualTask manualTask)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, manualTask)
                .Select(x => createRuleDevice(x, manualTask.RuleGroupId))
                .ToArray();
            var dosingRecipeId = RuleDeviceFactory.GetDosingRecipeIdForRule(module, manualTask.RuleGroup, manualTask.DosingRecipe);

            if (!ruleDevices.Any() && !dosingRecipeId.HasValue)
                return null;

            return Models.FlatBuffers.v2.Module.fbManualTask.CreatefbManualTask(_flatBuffersBuilder, manualTask.Id,
                Models.FlatBuffers.v2.Module.fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices),
                dosingRecipeId ?? 0, manualTask.DosingRecipeId ?? 0);
        }

        /// <summary>
        /// The device is identified by its module's serial number plus its particle device. The
        /// duration is written as whole seconds, so 1.5 minutes becomes 90.
        /// </summary>
        private Offset<Elnorex.Models.FlatBuffers.v2.Module.fbMotorControlDevice> createMotorControlDevice(Device device, TimeSpan duration)
        {
            return Models.FlatBuffers.v2.Module.fbMotorControlDevice.CreatefbMotorControlDevice(_flatBuffersBuilder, _flatBuffersBuilder.CreateString(device.Module.SerialNumber),
                (Models.FlatBuffers.v2.Module.fbParticleDevice)(byte)device.ParticleDevice, (uint)duration.TotalSeconds);
        }

        /// <summary>
        /// Starts from the rule device's own BACnet value and throttle.
        /// </summary>
        private Offset<Models.FlatBuffers.v2.Module.fbRuleDevice> createRuleDevice(RuleDevice ruleDevice, int ruleGroupId)
        {
            var device = ruleDevice.Device;
            var bacnetValue = ruleDevice.BacnetValue;
            var throttle = ruleDevice.Throttle;

            if (_setpointService != null)
            {
                // When the service is present, its out parameters replace both the BACnet value
                // and the throttle before anything is written. A null BACnet value is then written
                // as an empty string.
                _setpointService.UpdateRuleDevice(ruleGroupId, ruleDevice, out bacnetValue, out throttle);
            }

            return Models.FlatBuffers.v2.Module.fbRuleDevice.CreatefbRuleDevice(_flatBuffersBuilder,
                (Models.FlatBuffers.v2.Module.fbParticleDevice)(byte)device.ParticleDevice, throttle, _flatBuffersBuilder.CreateString(bacnetValue ?? string.Empty));
        }

        /// <summary>
        /// Returns null when the schedule resolves to no rule devices and no dosing recipe.
        /// Otherwise it calls the setpoint service before reading the schedule fields.
        /// </summary>
        internal FBSchedule? createSchedule(Module module, DeviceSchedule schedule)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, schedule)
                .Select(x => createRuleDevice(x, schedule.RuleGroupId))
                .ToArray();
            var dosingRecipeId = RuleDeviceFactory.GetDosingRecipeIdForRule(module, schedule.RuleGroup, schedule.DosingRecipe);

            if (!ruleDevices.Any() && !dosingRecipeId.HasValue)
                return null;

            if (_setpointService != null)
            {
                _setpointService.UpdateSchedule(schedule);
            }

            // DaysOfWeek is cast straight to the FlatBuffers day type. Start and end times are
            // written in seconds, and missing fade-in or fade-out throttles are written as 0.
            return Models.FlatBuffers.v2.Module.fbSchedule.CreatefbSchedule(_flatBuffersBuilder, Models.FlatBuffers.v2.Module.fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices),
                dosingRecipeId ?? 0, (Models.FlatBuffers.v2.Module.fbDayOfWeek)schedule.DaysOfWeek, (int)schedule.StartTime.TotalSeconds,
                (int)schedule.EndTime.TotalSeconds, schedule.ThrottleFadeIn ?? 0, schedule.ThrottleFadeOut ?? 0,
                schedule.DosingRecipeId ?? 0);
        }

        private Offset<Models.FlatBuffers.v2.Module.fbSensor> createSensor(FlatBufferBuilder flatBuffersBuilder, Sensor sensor)
        {
            // Only source sensor links that are not deleted and have a serial number are kept.
            // Each serial becomes a string in the aggregate vector.
            var aggregateSensors = sensor.AggregateFromSensors
                .Where(s => s.AggregateFromSensor.SerialNumber != null && !s.DeleteTimestamp.HasValue)
                .Select(s => s.AggregateFromSensor.SerialNumber)
                .Select(_flatBuffersBuilder.CreateString)
                .ToArray();

            // Missing calibration slopes, intercept and temperature are written as 0. A missing
            // unit or metric is written as 255 instead of 0.
            return Models.FlatBuffers.v2.Module.fbSensor.CreatefbSensor(_flatBuffersBuilder,
                (Models.FlatBuffers.v2.Module.fbParticleSensor)sensor.ParticleSensor, sensor.CalibrationSlope2.GetValueOrDefault(),
                sensor.CalibrationSlope.GetValueOrDefault(), sensor.CalibrationIntercept.GetValueOrDefault(),
                (byte)sensor.CalibrationUnitOfMeasure.GetValueOrDefault((UnitOfMeasure)byte.MaxValue), (byte)sensor.CalibrationDataPointMetric.GetValueOrDefault((DataPointMetric)byte.MaxValue),
                flatBuffersBuilder.CreateString(sensor.BacnetSensor?.Name ?? string.Empty), sensor.CalibrationTemperature.GetValueOrDefault(),
                sensor.BacnetSensor?.SupportsCovSubscription ?? false, flatBuffersBuilder.CreateString(sensor.SerialNumber ?? string.Empty),
                Models.FlatBuffers.v2.Module.fbSensor.CreateAggregateFromSensorsVector(_flatBuffersBuilder, aggregateSensors),
                (Models.FlatBuffers.v2.Module.fbUniversalInputType) sensor.UniversalInputType,
                (Models.FlatBuffers.v2.Module.fbGrowMedium)sensor.GrowMedium, (Models.FlatBuffers.v2.Module.fbSoilEcType)sensor.SoilECType);
        }

        /// <summary>
        /// Returns null when the trigger resolves to no rule devices and no dosing recipe. The
        /// sensor must be set, because its module serial and serial number are read without a null
        /// check.
        /// </summary>
        private FBSensorTrigger? createSensorTrigger(Module module, DeviceSensorTrigger sensorTrigger)
        {
            var ruleDevices = RuleDeviceFactory.GetRuleDevices(module, sensorTrigger)
                .Select(x => createRuleDevice(x, sensorTrigger.RuleGroupId))
                .ToArray();
            var dosingRecipeId = RuleDeviceFactory.GetDosingRecipeIdForRule(module, sensorTrigger.RuleGroup, sensorTrigger.DosingRecipe);

            if (!ruleDevices.Any() && !dosingRecipeId.HasValue)
                return null;

            // A missing wait, reset or end-time state is encoded as -1. Otherwise the enum's
            // integer value is stored, and it is written as an sbyte.
            var waitingForState = sensorTrigger.WaitForState.HasValue ? (int)sensorTrigger.WaitForState.Value : -1;
            var onResetOutput = sensorTrigger.OnResetState.HasValue ? (int)sensorTrigger.OnResetState.Value : -1;
            var onEndTimeState = sensorTrigger.OnEndTimeState.HasValue ? (int)sensorTrigger.OnEndTimeState.Value : -1;
            var frequency = (int)(sensorTrigger.Frequency?.TotalSeconds ?? 0);
            var duration = (int)(sensorTrigger.Duration?.TotalSeconds ?? 0);

            // A serial that is null or not numeric leaves the value at 0. For example, "00123"
            // parses to 123.
            int.TryParse(sensorTrigger.Sensor.SerialNumber, out var sensorTriggerSerialNumber);

            // The service is called before the trigger's fields are read for the table below.
            if (_setpointService != null)
            {
                _setpointService.UpdateSensorTrigger(sensorTrigger);
            }

            // The threshold Value and ResetThreshold are narrowed to float. Missing durations,
            // time windows and the proportional refresh rate are written as 0 seconds.
            return Models.FlatBuffers.v2.Module.fbSensorTrigger.CreatefbSensorTrigger(_flatBuffersBuilder, Models.FlatBuffers.v2.Module.fbSchedule.CreateRuleDevicesVector(_flatBuffersBuilder, ruleDevices),
                dosingRecipeId ?? 0, (Models.FlatBuffers.v2.Module.fbDayNightOption)sensorTrigger.DayNightOption, _flatBuffersBuilder.CreateString(sensorTrigger.Sensor.Module.SerialNumber),
                (Models.FlatBuffers.v2.Module.fbParticleSensor)sensorTrigger.Sensor.ParticleSensor, (Models.FlatBuffers.v2.Module.fbComparisonType)sensorTrigger.ComparisonType, 
                (float)sensorTrigger.Value, (float)sensorTrigger.ResetThreshold, (int)(sensorTrigger.MinimumDuration?.TotalSeconds ?? 0), (int)(sensorTrigger.MinRunDuration?.TotalSeconds ?? 0),
                (int)(sensorTrigger.MaxRunDuration?.TotalSeconds ?? 0), sensorTrigger.MaxRunForceOff.GetValueOrDefault(), (int)(sensorTrigger.StartTime?.TotalSeconds ?? 0), (int)(sensorTrigger.EndTime?.TotalSeconds ?? 0),
                sensorTrigger.IsOverride, sensorTrigger.IsProportionalControl, sensorTrigger.PropControlStartingThrottle ?? 0, (int)(sensorTrigger.PropControlRefreshRate?.TotalSeconds ?? 0),
                sensorTrigger.DosingRecipeId ?? 0, (sbyte)waitingForState, (sbyte)onResetOutput, (sbyte)onEndTimeState, frequency, duration, sensorTriggerSerialNumber, sensorTrigger.IsAdaptiveLightDimming);
        }
    }
}
