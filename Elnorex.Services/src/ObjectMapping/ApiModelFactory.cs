/*
 * Turns operational entities and flat stored-procedure result rows into API response objects for a
 * controller and the modules, sensors, devices, rules and records attached to it. CreateController
 * is the widest entry point: it drops rows that carry a DeleteTimestamp, orders what is left, and
 * hands each item to the matching Create method, which in turn uses the shared BACnet and
 * sensor-reading conversion helpers at the bottom. Stored sensor-unit values pass through the
 * injected reading converter before they reach a response. The Setpoints and DaySchedule
 * properties are mutable state read by the schedule, sensor-trigger and rule-device mappers, so a
 * caller sets them before mapping and leaves them null to keep stored values. Many collections are
 * left as deferred LINQ queries, so their mapping runs only when the response is enumerated, for
 * example during serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using Elnorex.Models.StoredProcedureResults;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Api = Elnorex.Models.Api;
using Operational = Elnorex.Models.Operational;
using Container = Elnorex.Models.Api.Container;
using Comparator = Elnorex.Services.ObjectMapping.GroupNameComparator;
using Customer = Elnorex.Models.Operational.Customer;
using DashboardItem = Elnorex.Models.Operational.DashboardItem;
using Device = Elnorex.Models.Operational.Device;
using DeviceSchedule = Elnorex.Models.Operational.DeviceSchedule;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;
using DeviceTimer = Elnorex.Models.Operational.DeviceTimer;
using ParticleDevice = Elnorex.Models.Operational.ParticleDevice;
using ProductInventory = Elnorex.Models.Operational.ProductInventory;
using RuleGroup = Elnorex.Models.Operational.RuleGroup;
using Sensor = Elnorex.Models.Operational.Sensor;
using SensorAlert = Elnorex.Models.Operational.SensorAlert;
using DosingRecipe = Elnorex.Models.Operational.DosingRecipe;
using DosingRecipePart = Elnorex.Models.Operational.DosingRecipePart;
using JournalImage = Elnorex.Models.Operational.JournalImage;
using JournalNote = Elnorex.Models.Operational.JournalNote;
using ManualTask = Elnorex.Models.Operational.ManualTask;
using Module = Elnorex.Models.Operational.Module;
using MotorControl = Elnorex.Models.Operational.MotorControl;
using NestCameraSchedule = Elnorex.Models.Operational.NestCameraSchedule;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;

namespace Elnorex.Services.ObjectMapping
{
    public partial class ApiModelFactory : IApiModelFactory
    {
        /// <summary>
        /// Converter used for every reading, threshold, offset and BACnet value, so all mapped
        /// numbers share one set of units.
        /// </summary>
        private readonly ISensorReadingConverter _sensorReadingConverter;
        /// <summary>
        /// Supplies the device types offered for a module; only getAvailableDeviceTypes reads it.
        /// </summary>
        private readonly IDeviceTypeService _deviceTypeService;
        /// <summary>
        /// Orders mapped modules by GroupName in CreateController; it is created here and cannot be
        /// injected.
        /// </summary>
        private readonly IComparer<string> _groupNameComparer;

        /// <summary>
        /// Both dependencies are optional. A null argument falls back to a default instance, so the
        /// fields are never null after construction and callers can build the factory with no
        /// arguments.
        /// </summary>
        public ApiModelFactory(ISensorReadingConverter sensorReadingConverter = null, IDeviceTypeService deviceTypeService = null)
        {
            // The default converter is built with Fahrenheit, parts per million, gallons and
            // kilopascals as its four unit arguments; every temperature conversion below,
            // including the Fahrenheit/Celsius check in CreateSensor, follows from the converter's
            // TemperatureUnitOfMeasure.
            _sensorReadingConverter = sensorReadingConverter ?? new SensorReadingConverter(UnitOfMeasure.Fahrenheit,
                                                                                           UnitOfMeasure.PartsPerMillion,
                                                                                           UnitOfMeasure.Gallons,
                                                                                           UnitOfMeasure.Kilopascals);
            _deviceTypeService = deviceTypeService ?? new DeviceTypeService();
            _groupNameComparer = new Comparator();
        }

        /// <summary>
        /// Setpoint values read by CalculateBacNetAndThrottle, both CreateDeviceSensorTrigger
        /// overloads and both MergeWithSetpointValues overloads. While it is null, setpoint-linked
        /// rules keep their stored BACnet values and throttles. It is instance state, so a factory
        /// reused for a different controller must have it reset first.
        /// </summary>
        public IEnumerable<SetPointEntry> Setpoints { get; set; }

        /// <summary>
        /// Day window used by CreateDeviceSchedule: schedules linked to a setpoint take their start
        /// and end times from it. While it is null, each schedule keeps its stored times and fades.
        /// </summary>
        public Operational.Setpoint.ScheduleSetPointEntry DaySchedule { get; set; }

        /// <summary>
        /// Builds the full controller response. Modules, shared modules, rule groups and recipes
        /// come from the entity graph. Schedules, sensor triggers, timers, manual tasks and scripts
        /// come from the separate SQL row collections; any of these may be null, and its response
        /// property is then null rather than empty. firmwareOptions defaults to the struct's
        /// default value, so every Supports* flag copied from it takes its field's default unless
        /// the caller passes options.
        /// </summary>
        public Container CreateController(Operational.Container container,
                                           bool disableDeviceLevelRules,
                                           IEnumerable<ScheduleSql> schedules,
                                           IEnumerable<SensorTriggerSql> sensorTriggers,
                                           IEnumerable<TimerSql> timers,
                                           IEnumerable<ManualTaskSql> manualTasks,
                                           IEnumerable<RuleScriptSql> ruleScripts,
                                           ControllerFirmwareOptions firmwareOptions = new ControllerFirmwareOptions(),
                                           IotEdgeFirmwareOptions iotEdgeFirmwareOptions = null)
        {
            // Stays null when the container has no shutdown temperature, so the response carries
            // null rather than a converted zero.
            decimal? shutdownTemperature = null;

            if (container.ShutdownTemperature.HasValue)
            {
                // Converted as a solution-temperature reading, so it follows the converter's
                // temperature unit like the other temperatures in the response.
                shutdownTemperature = _sensorReadingConverter.GetConvertedValue(container.ShutdownTemperature.Value, ParticleSensor.HydroponicSolutionTemperature);
            }

            // Materialized once because it is enumerated twice: for shared modules and again for
            // shared dosing recipes.
            Operational.Container[] sharedControllers = container.GetSharedControllers().ToArray();

            // The second OrderBy is stable, so modules with the same GroupName keep their SortId
            // order. For example, SortIds 3, 1, 2 with group names "Analog Inputs", null, "Analog
            // Inputs" give 2 then 3 within that group, placed relative to the null group by the
            // comparator. The query is deferred, so CreateModule runs each time Modules is
            // enumerated.
            IOrderedEnumerable<ModuleResponse> modules = container.Modules.Where(m => !m.DeleteTimestamp.HasValue)
                                                                  .OrderBy(m => m.SortId)
                                                                  .Select(m => CreateModule(m, disableDeviceLevelRules, false, null, firmwareOptions))
                                                                  .OrderBy(m => m.GroupName, _groupNameComparer);

            // Deferred query; EmailGroup must be loaded on every assignment that has no
            // DeleteTimestamp.
            IEnumerable<Guid> notificationEmailGroupIds = container.EmailGroupAssignments
                                                      .Where(a => !a.DeleteTimestamp.HasValue)
                                                      .Select(a => a.EmailGroup.Guid);

            // Modules of the controllers returned by GetSharedControllers, kept apart from the
            // controller's own modules in the response.
            var sharedModules = new List<ModuleResponse>();

            foreach (Operational.Container sharedController in sharedControllers)
            {
                // Shared modules are mapped with isShared true and the owning shared controller,
                // so CreateModule skips the available device types and reports the shared
                // controller's Guid as ContainerGuid. The firmware options argument is not passed
                // here, so they use CreateModule's default.
                IEnumerable<ModuleResponse> mappedSharedModules = sharedController.Modules.Where(m => !m.DeleteTimestamp.HasValue).OrderBy(m => m.SortId)
                                                                                  .Select(m => CreateModule(m, disableDeviceLevelRules, true, sharedController));

                // AddRange enumerates the query at once, so shared modules are mapped here and not
                // lazily like the controller's own modules.
                sharedModules.AddRange(mappedSharedModules);
            }

            // Kept separate from the shared controllers' recipes: the two sets go to DosingRecipes
            // and SharedDosingRecipes.
            IEnumerable<DosingRecipe> ownDosingRecipes = container.DosingRecipes.Where(r => !r.DeleteTimestamp.HasValue);

            // Recipes from all shared controllers are flattened into one sequence, then sorted by
            // name once mapped.
            IEnumerable<DosingRecipe> dosingRecipes = sharedControllers.SelectMany(c => c.DosingRecipes).Where(r => !r.DeleteTimestamp.HasValue);

            // Null when ruleScripts is null; otherwise every script row is mapped with no
            // rule-group filtering.
            ScriptRuleResponse[] scriptRuleResponses = ruleScripts?.Select(CreateScriptRule).ToArray();

            // Only schedules without a DeleteTimestamp are mapped; the order is the collection's
            // own.
            NestCameraScheduleResponse[] nestCameraScheduleResponses = container.NestCameraSchedules.Where(s => !s.DeleteTimestamp.HasValue).Select(CreateNestCameraSchedule).ToArray();

            // A rule group is kept only when it is not deleted, not hidden, and either sits in no
            // folder or in a folder that is not deleted. The result is sorted by name and its ids
            // decide which rules below survive.
            RuleGroupResponse[] ruleGroups =
                container.RuleGroups.Where(g => !g.DeleteTimestamp.HasValue && !g.IsHidden && (g.RuleGroupFolder == null || !g.RuleGroupFolder.DeleteTimestamp.HasValue))
                         .Select(CreateRuleGroup)
                         .OrderBy(g => g.Name)
                         .ToArray();

            // Backed by the ruleGroups array, so the repeated Contains calls below do not remap
            // any group. A rule whose RuleGroupId belongs to a deleted, hidden or folder-deleted
            // group is dropped from the response.
            IEnumerable<Guid> validRuleGroupIds = ruleGroups.Select(g => g.Id);

            // Schedules are matched against the surviving rule-group ids before mapping, so a
            // schedule in a hidden group never reaches CreateDeviceSchedule.
            DeviceScheduleResponse[] deviceSchedules = schedules?.Where(s => validRuleGroupIds.Contains(s.RuleGroupId)).Select(CreateDeviceSchedule).ToArray();
            // Same rule-group filter as schedules; each surviving row is converted through
            // CreateDeviceSensorTrigger, which reads Setpoints.
            DeviceSensorTriggerResponse[] deviceSensorTriggers =
                sensorTriggers?.Where(s => validRuleGroupIds.Contains(s.RuleGroupId)).Select(CreateDeviceSensorTrigger).ToArray();
            // Timers are filtered by surviving rule group and mapped with the SQL-row overload.
            DeviceTimerResponse[] deviceTimers = timers?.Where(s => validRuleGroupIds.Contains(s.RuleGroupId)).Select(CreateDeviceTimer).ToArray();
            // Manual tasks follow the same rule-group filter; the result is null when manualTasks
            // is null.
            ManualTaskResponse[] deviceManualTasks = manualTasks?.Where(s => validRuleGroupIds.Contains(s.RuleGroupId)).Select(CreateManualTask).ToArray();

            // Null when the container's folder collection is null; otherwise folders without a
            // DeleteTimestamp, sorted by name.
            RuleGroupFolderResponse[] ruleGroupFolders = container.RuleGroupFolders?.Where(f => !f.DeleteTimestamp.HasValue)
                                                                  .Select(CreateRuleGroupFolder)
                                                                  .OrderBy(f => f.Name)
                                                                  .ToArray();

            // Materialized and sorted by name, so the response holds arrays rather than deferred
            // queries for recipes.
            DosingRecipeResponse[] sourceDosingRecipes =
                ownDosingRecipes.Select(CreateDosingRecipe)
                                .OrderBy(r => r.Name)
                                .ToArray();

            // Shared recipes are converted the same way; TargetTds goes through the same converter
            // as the controller's own recipes.
            DosingRecipeResponse[] sharedDosingRecipes =
                dosingRecipes.Select(CreateDosingRecipe)
                             .OrderBy(r => r.Name)
                             .ToArray();

            // Plain copying apart from the values computed above. IsNorrorex is false when Product
            // is null, because the null-conditional result compared with true gives false. The
            // four Supports* flags are copied from firmwareOptions and the whole struct is also
            // returned as FirmwareOptions.
            return new Container
            {
                Guid = container.Guid,
                Name = container.Name,
                DeviceId = container.DeviceId,
                ProductType = container.Product?.ProductType,
                ProductSubtype = container.ProductInventory?.ProductSubtype,
                IsNorrorex = container.Product?.ProductType.IsNorrorexController() == true,
                UseLightScheduleForDayStartEnd = container.UseLightScheduleForDayStartEnd,
                DayStartTime = container.DayStartTime,
                DayEndTime = container.DayEndTime,
                CountryCode = container.CountryCode,
                TimeZoneId = container.TimeZoneId,
                TimeZoneOffset = container.TimeZoneOffset,
                TimeZoneObservesDaylightSaving = container.TimeZoneObservesDaylightSaving,
                ShutdownTemperature = shutdownTemperature,
                LedBrightness = container.LedBrightness,
                LedDayNightOption = container.LedDayNightOption,
                EnableInlineDosing = container.EnableInlineDosing,
                EnableStrokePumpDosing = container.EnableStrokePumpDosing,
                EnableAnalogLightingOverride = container.EnableAnalogLightingOverride,
                EnableMotorControls = container.EnableMotorControls,
                EnableCropSteeringRecipes = container.EnableCropSteeringRecipes,
                IsSharedController = container.IsSharedController,
                MinimumLightingVoltage = container.MinimumLightingVoltage,
                InactiveLightingVoltage = container.InactiveLightingVoltage,
                NutrientDosingRunTime = container.NutrientDosingRunTime,
                NutrientDosingWaitTime = container.NutrientDosingWaitTime,
                FirmwareVersion = container.FirmwareVersion,
                NotificationEmailAddresses = container.NotificationEmailAddresses,
                NotificationEmailGroupIds = notificationEmailGroupIds,
                NotificationOfflineDuration = container.NotificationOfflineDuration,
                Modules = modules,
                SharedModules = sharedModules,
                Schedules = deviceSchedules,
                SensorTriggers = deviceSensorTriggers,
                Timers = deviceTimers,
                ManualTasks = deviceManualTasks,
                NestCameraSchedules = nestCameraScheduleResponses,
                RuleGroups = ruleGroups,
                RuleGroupFolders = ruleGroupFolders,
                DosingRecipes = sourceDosingRecipes,
                SharedDosingRecipes = sharedDosingRecipes,
                SupportsStreaming = firmwareOptions.EventStreaming,
                SupportsMotorControlPositioning = firmwareOptions.MotorControlPositioning,
                SupportsTargetPh = firmwareOptions.PhTargeting,
                SupportsTdrSubstrateCalibrations = firmwareOptions.TdrSubstrateCalibrations,
                FirmwareOptions = firmwareOptions,
                IotEdgeFirmwareOptions = iotEdgeFirmwareOptions,
                ConvertedToRoom = container.ConvertedToRoom,
                RuleScripts = scriptRuleResponses,
                SupportsCropSteering = container.SupportsCropSteering,
                TempUnitOfMeasure = container.TempUnitOfMeasure,
                TdsUnitOfMeasure = container.TdsUnitOfMeasure
            };
        }

        /// <summary>
        /// Lightweight controller view. fidelity is a free-form string tested with Contains, so any
        /// value holding "modules" adds modules, and module mapping tests the same string for
        /// "sensors" and "devices". A null fidelity throws NullReferenceException.
        /// </summary>
        public ContainerSlimResponse CreateControllerSlim(Operational.Container container, string fidelity)
        {
            // Same identity fields as CreateController, with IsNorrorex false whenever Product is
            // null.
            var response = new ContainerSlimResponse
            {
                Guid = container.Guid,
                Name = container.Name,
                ProductType = container.Product?.ProductType,
                ProductSubtype = container.ProductInventory?.ProductSubtype,
                IsNorrorex = container.Product?.ProductType.IsNorrorexController() == true,
                DeviceId = container.DeviceId
            };

            // Modules are ordered by SortId and then stably by Name, so equal names keep their
            // SortId order; the query is deferred.
            if (fidelity.Contains("modules"))
                response.Modules = container.Modules.Where(m => !m.DeleteTimestamp.HasValue).OrderBy(m => m.SortId).Select(m => createModuleSlim(m, fidelity)).OrderBy(m => m.Name);

            return response;
        }

        /// <summary>
        /// Organization must be loaded: its Guid, Name and billing ids are read without null
        /// checks, although its Domain may be null.
        /// </summary>
        public CustomerResponse CreateCustomer(Customer customer)
        {
            // HasCameras is true only when the token collection exists and holds at least one
            // item. SubscriptionDetails and CropSteeringCopilotDetails start as empty objects, so
            // callers can fill them without null checks.
            return new CustomerResponse
            {
                Id = customer.UserId,
                FirstName = customer.FirstName,
                LastName = customer.LastName,
                Company = customer.Company,
                PhoneNumber = customer.PhoneNumber,
                DomainId = customer.Organization.Domain?.Guid,
                IsDomainAdmin = customer.IsDomainAdmin,
                IsAccountAdmin = customer.IsAccountAdmin,
                OrganizationId = customer.Organization.Guid,
                OrganizationName = customer.Organization.Name,
                IsOrganizationAdmin = customer.IsOrganizationAdmin,
                IsReadOnlyAdmin = customer.IsReadOnlyAdmin,
                ReceiveOfflineNotifications = customer.ReceiveOfflineNotifications,
                HasCameras = customer.NestAccessTokens?.Any() == true,
                StripeCustomerId = customer.Organization.StripeCustomerId,
                StripeProductId = customer.Organization.StripeProductId,
                StripeSubscriptionId = customer.Organization.StripeSubscriptionId,
                InsidersAccess = customer.Organization.InsidersAccess,
                EnableCropSteering2 = customer.Organization.EnableCropSteering2,

                // Instantiate Objects
                SubscriptionDetails = new SubscriptionDetailsResponse(),
                CropSteeringCopilotDetails = new CropSteeringCopilotDetailsResponse(),

                AllowManualTaskTrigger = customer.AllowManualTaskTrigger
            };
        }

        /// <summary>
        /// Static slim mapping with no unit conversion, shared by createModuleSlim and
        /// CreateRoomSlim.
        /// </summary>
        static DeviceSlimResponse createDeviceSlim(Operational.Device device)
        {
            return new DeviceSlimResponse
            {
                Guid = device.Guid,
                ParticleDevice = device.ParticleDevice,
                DeviceType = device.DeviceType,
                Name = device.Name,
                Wattage = device.Wattage,
                NutrientCostPerGallon = device.NutrientCostPerGallon
            };
        }

        /// <summary>
        /// Entity overload. The BACnet value and offset are converted from the device's BACnet unit
        /// first; when DeviceSetpointOption names a setpoint with a matching entry,
        /// CalculateBacNetAndThrottle may replace the value or scale the throttle. The response
        /// keeps the stored Throttle and reports the scaled one separately as
        /// SetpointAdjustedThrottle.
        /// </summary>
        public DeviceScheduleResponse CreateDeviceSchedule(DeviceSchedule schedule)
        {
            // Returned unchanged when it is empty, not numeric, or the device has no BACnet unit.
            string bacNetValue = getConvertedBacnetValue(schedule.BacnetValue, schedule.Device?.BacnetDevice);
            byte? adjustedThrottle = schedule.Throttle;
            // Computed from the stored BACnet value before any setpoint replacement; null when
            // there is no offset or no BACnet unit.
            decimal? mappedOffset = getConvertedBacnetValueOffset(schedule.BacnetValue, schedule.Device?.BacnetDevice, schedule.DeviceSetPointOffset);

            // For a throttle-type setpoint the value passes through and the throttle is scaled;
            // for any other setpoint type a matching entry replaces the value.
            if (schedule.DeviceSetpointOption.HasSetpoint())
            {
                (bacNetValue, adjustedThrottle) = CalculateBacNetAndThrottle(schedule.DeviceSetpointOption, bacNetValue, schedule.Throttle);
            }

            // MergeWithSetpointValues changes each RuleDevice entity in place (BacnetValue,
            // adjusted throttle, offset), so the loaded entities differ from the stored rows after
            // this call.
            Operational.RuleDevice[] additionalDevices = schedule.RuleDevices?.Where(d => !d.DeleteTimestamp.HasValue).Select(MergeWithSetpointValues).ToArray();

            TimeSpan startTime = schedule.StartTime;
            TimeSpan endTime = schedule.EndTime;
            int? fadeIn = schedule.ThrottleFadeIn;
            int? fadeOut = schedule.ThrottleFadeOut;
            // Setpoint-linked schedules take their time window from DaySchedule. The
            // DayNightToggle option takes the day window with its fades; any other setpoint option
            // takes the inverted night window and keeps its own fades. For a day of 06:00 to
            // 18:00, the toggle runs 06:00 to 18:00 and the other options run 18:00 to 06:00.
            if (schedule.SetpointOption.HasSetpoint() && DaySchedule != null)
            {
                if (schedule.SetpointOption == SetpointVariables.DayNightToggle)
                {
                    startTime = DaySchedule.StartTime;
                    endTime = DaySchedule.EndTime;
                    fadeIn = DaySchedule.ThrottleFadeIn;
                    fadeOut = DaySchedule.ThrottleFadeOut;
                }
                else
                {
                    // Start and end are swapped, so the window crosses midnight whenever the day
                    // window does not.
                    startTime = DaySchedule.EndTime;
                    endTime = DaySchedule.StartTime;
                }
            }

            // The additional-device lists are deferred Selects over one array, so the same index
            // in each list describes the same rule device. AdditionalBacnetValues reads
            // BacnetValue after MergeWithSetpointValues may have replaced it and runs it through
            // the BACnet conversion. UpdateTimestamp falls back to CreateTimestamp for a row that
            // was never updated.
            return new DeviceScheduleResponse
            {
                Id = schedule.Guid,
                RuleGroupId = schedule.RuleGroup?.Guid ?? Guid.Empty, // should never be null here
                DeviceId = schedule.Device?.Guid,
                DeviceSetpointOption = schedule.DeviceSetpointOption,
                DosingRecipeId = schedule.DosingRecipe?.Guid,
                CropSteeringProgramId = schedule.CropSteeringProgram?.Guid,
                DaysOfWeek = schedule.DaysOfWeek,
                StartTime = startTime,
                EndTime = endTime,
                Throttle = schedule.Throttle,
                SetpointAdjustedThrottle = adjustedThrottle,
                BacnetValue = bacNetValue,
                ThrottleFadeIn = fadeIn,
                ThrottleFadeOut = fadeOut,
                IsActive = schedule.IsActive,
                DisplayName = schedule.DisplayName,
                AdditionalDeviceIds = additionalDevices?.Select(d => d.Device.Guid),
                AdditionalThrottles = additionalDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = additionalDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.Device?.BacnetDevice)),
                AdditionalSetpointValues = additionalDevices?.Select(x => x.SetPointOptions),
                AdditionalAdjustedThrottles = additionalDevices?.Select(x => x.SetpointAdjustedThrottle),
                AdditionalSetpointOffsets = additionalDevices?.Select(x => x.SetPointOffset),
                UpdateTimestamp = schedule.UpdateTimestamp ?? schedule.CreateTimestamp,
                SetpointOption = schedule.MappedSetpointOption,
                DeviceSetpointOffset = mappedOffset
            };
        }

        /// <summary>
        /// SQL-row overload of the method above. Units come from the row's UnitOfMeasure and
        /// DataPointMetric instead of a BACnet device, and the ids are already flat. Rule-device
        /// rows are used as given, with no DeleteTimestamp filter.
        /// </summary>
        public DeviceScheduleResponse CreateDeviceSchedule(ScheduleSql schedule)
        {
            // Conversion needs only the unit on the row; a null unit leaves the string unchanged.
            string bacNetValue = getConvertedBacnetValue(schedule.BacnetValue, schedule.UnitOfMeasure, schedule.DataPointMetric);
            byte? adjustedThrottle = schedule.Throttle;
            // Null when BacnetValue is empty, the unit is missing or there is no offset.
            decimal? mappedOffset = getConvertedBacnetValueOffset(schedule.BacnetValue, schedule.UnitOfMeasure, schedule.DataPointMetric, schedule.DeviceSetpointOffset);

            if (schedule.DeviceSetpointOption.HasSetpoint())
            {
                (bacNetValue, adjustedThrottle) = CalculateBacNetAndThrottle(schedule.DeviceSetpointOption, bacNetValue, schedule.Throttle);
            }

            // MergeWithSetpointValues changes the row objects in place and returns them, so the
            // array holds the same instances.
            RuleDeviceSql[] additionalDevices = schedule.RuleDevices?.Select(MergeWithSetpointValues).ToArray();

            TimeSpan startTime = schedule.StartTime;
            TimeSpan endTime = schedule.EndTime;
            int? fadeIn = schedule.ThrottleFadeIn;
            int? fadeOut = schedule.ThrottleFadeOut;
            // Same window rule as the entity overload: the toggle uses the day window and fades,
            // other setpoint options use the swapped window.
            if (schedule.SetpointOption.HasSetpoint() && DaySchedule != null)
            {
                if (schedule.SetpointOption == SetpointVariables.DayNightToggle)
                {
                    startTime = DaySchedule.StartTime;
                    endTime = DaySchedule.EndTime;
                    fadeIn = DaySchedule.ThrottleFadeIn;
                    fadeOut = DaySchedule.ThrottleFadeOut;
                }
                else
                {
                    startTime = DaySchedule.EndTime;
                    endTime = DaySchedule.StartTime;
                }
            }

            // UpdateTimestamp is copied as it is, with no CreateTimestamp fallback. The
            // additional-device lists line up by index, as in the entity overload.
            return new DeviceScheduleResponse
            {
                Id = schedule.Guid,
                RuleGroupId = schedule.RuleGroupId,
                DeviceId = schedule.DeviceId,
                DosingRecipeId = schedule.DosingRecipeId,
                CropSteeringProgramId = schedule.CropSteeringProgramId,
                DaysOfWeek = schedule.DaysOfWeek,
                StartTime = startTime,
                EndTime = endTime,
                Throttle = schedule.Throttle,
                SetpointAdjustedThrottle = adjustedThrottle,
                BacnetValue = bacNetValue,
                ThrottleFadeIn = fadeIn,
                ThrottleFadeOut = fadeOut,
                IsActive = schedule.IsActive,
                DisplayName = schedule.DisplayName,
                AdditionalDeviceIds = additionalDevices?.Select(d => d.DeviceId),
                AdditionalThrottles = additionalDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = additionalDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.UnitOfMeasure, d.DataPointMetric)),
                AdditionalSetpointValues = additionalDevices?.Select(x => x.SetPointOptions),
                AdditionalAdjustedThrottles = additionalDevices?.Select(x => x.SetpointAdjustedThrottle),
                AdditionalSetpointOffsets = additionalDevices?.Select(x => x.SetPointOffset),
                UpdateTimestamp = schedule.UpdateTimestamp,
                SetpointOption = schedule.MappedSetpointOption,
                DeviceSetpointOption = schedule.DeviceSetpointOption,
                DeviceSetpointOffset = mappedOffset
            };
        }

        /// <summary>
        /// RuleGroup must be loaded; BlobPath is exposed as FileName.
        /// </summary>
        public ScriptRuleResponse CreateScriptRule(RuleScript rule)
            => new ScriptRuleResponse
            {
                Id = rule.Guid,
                IsActive = rule.IsActive,
                StartTime = rule.StartTime,
                DayNightOption = rule.DayNightOption,
                DaysOfWeek = rule.DaysOfWeek,
                DisplayName = rule.DisplayName,
                EndTime = rule.EndTime,
                FileName = rule.BlobPath,
                RuleGroupId = rule.RuleGroup.Guid
            };

        /// <summary>
        /// SQL-row overload; the rule-group id is already on the row, so no navigation is needed.
        /// </summary>
        public ScriptRuleResponse CreateScriptRule(RuleScriptSql rule)
            => new ScriptRuleResponse
            {
                Id = rule.Guid,
                IsActive = rule.IsActive,
                StartTime = rule.StartTime,
                DayNightOption = rule.DayNightOption,
                DaysOfWeek = rule.DaysOfWeek,
                DisplayName = rule.DisplayName,
                EndTime = rule.EndTime,
                FileName = rule.BlobPath,
                RuleGroupId = rule.RuleGroupId
            };

        /// <summary>
        /// Entity overload. Value, ResetThreshold and SetPointOffset are converted into the
        /// sensor's display unit, then combined into a setpoint and a deadband. When the trigger
        /// names a setpoint with a matching entry in Setpoints, the setpoint is replaced by that
        /// entry, converted into the same unit, while the deadband stays.
        /// </summary>
        public DeviceSensorTriggerResponse CreateDeviceSensorTrigger(DeviceSensorTrigger sensorTrigger)
        {
            // Only rule devices without a DeleteTimestamp are exposed; unlike schedules they are
            // not merged with setpoints.
            Operational.RuleDevice[] additionalDevices = sensorTrigger.RuleDevices?.Where(d => !d.DeleteTimestamp.HasValue).ToArray();

            // A trigger with no sensor is converted as ParticleSensor.None and reports Guid.Empty
            // as SensorId.
            ParticleSensor particleSensor = sensorTrigger.Sensor?.ParticleSensor ?? Operational.ParticleSensor.None;
            UnitOfMeasure? calibrationUnitOfMeasure = sensorTrigger.Sensor?.CalibrationUnitOfMeasure;
            DataPointMetric? calibrationDataPointMetric = sensorTrigger.Sensor?.CalibrationDataPointMetric;

            // Each conversion call overwrites unit; the value left after the offset call is the
            // one used to convert and round the setpoint entry below.
            UnitOfMeasure unit;
            // The final argument is false for Value and ResetThreshold and true only for the
            // offset.
            var value = _sensorReadingConverter.GetConvertedValue(sensorTrigger.Value, particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric, out unit, false);
            var resetValue = _sensorReadingConverter.GetConvertedValue(sensorTrigger.ResetThreshold, particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric, out unit, false);

            var offsetValue = _sensorReadingConverter.GetConvertedValue(sensorTrigger.SetPointOffset, particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric, out unit, true);
            // Item1 is used as the setpoint value and Item2 as the deadband.
            Tuple<decimal, decimal> calculatedValues = DeviceSensorTrigger.CalculateSetPointValues(value, resetValue, offsetValue);

            // Math.Round defaults to banker's rounding, so 2.345 becomes 2.34 and 2.355 becomes
            // 2.36.
            decimal deadband = Math.Round(calculatedValues.Item2, 2);

            decimal setpointValue = Math.Round(calculatedValues.Item1, 2);

            // A missing offset is replaced by zero so SetpointOffset can read .Value without
            // throwing.
            offsetValue = offsetValue.HasValue ? offsetValue.Value : 0;

            // With no Setpoints loaded, or no entry of this setpoint type, the computed setpoint
            // stands.
            if (sensorTrigger.SetpointOption.HasSetpoint() && Setpoints != null)
            {
                SetPointEntry entry = Setpoints.FirstOrDefault(x => x.SetpointType == sensorTrigger.SetpointOption.Value);

                if (entry != null)
                {
                    // The entry is converted from its setpoint type's default unit and metric into
                    // the unit from the last conversion call, then rounded to that unit's
                    // precision instead of the two places used above.
                    setpointValue = Math.Round(SensorReadingConverter.ConvertToSpecificUom(entry.Value,
                                                                                           entry.SetpointType.SetpointDefaultUOM(),
                                                                                           unit,
                                                                                           entry.SetpointType.SetpointDefaultDataPointMetric()),
                                               UnitOfMeasureExtensions.Precision(unit));
                }
            }

            // AdditionalBacnetValues are converted from each rule device's BACnet unit, so Device
            // must be loaded on every rule device kept above.
            return new DeviceSensorTriggerResponse
            {
                Id = sensorTrigger.Guid,
                RuleGroupId = sensorTrigger.RuleGroup?.Guid ?? Guid.Empty,
                DeviceId = sensorTrigger.Device?.Guid,
                DosingRecipeId = sensorTrigger.DosingRecipe?.Guid,
                SensorId = sensorTrigger.Sensor?.Guid ?? Guid.Empty,
                ParticleSensorId = (int)particleSensor,
                CropSteeringProgramId = sensorTrigger.CropSteeringProgram?.Guid,
                DayNightOption = sensorTrigger.DayNightOption,
                ComparisonType = sensorTrigger.ComparisonType,
                Throttle = sensorTrigger.Throttle,
                BacnetValue = getConvertedBacnetValue(sensorTrigger.BacnetValue, sensorTrigger.Device?.BacnetDevice),
                MinimumDuration = sensorTrigger.MinimumDuration,
                MinRunDuration = sensorTrigger.MinRunDuration,
                MaxRunDuration = sensorTrigger.MaxRunDuration,
                MaxRunForceOff = sensorTrigger.MaxRunForceOff,
                StartTime = sensorTrigger.StartTime,
                EndTime = sensorTrigger.EndTime,
                IsOverride = sensorTrigger.IsOverride,
                IsProportionalControl = sensorTrigger.IsProportionalControl,
                PropControlStartingThrottle = sensorTrigger.PropControlStartingThrottle,
                PropControlRefreshRate = sensorTrigger.PropControlRefreshRate,
                IsActive = sensorTrigger.IsActive,
                IsAdaptiveLightDimming = sensorTrigger.IsAdaptiveLightDimming,
                DisplayName = sensorTrigger.DisplayName,
                AdditionalDeviceIds = additionalDevices?.Select(d => d.Device.Guid),
                AdditionalThrottles = additionalDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = additionalDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.Device?.BacnetDevice)),
                SetpointOption = sensorTrigger.MappedSetpointOption,
                SetpointValue = setpointValue,
                Deadband = deadband,
                SetpointOffset = offsetValue.Value, //This is set to 0 above if it's null
            };
        }

        /// <summary>
        /// SQL-row overload of the entity version: sensor, unit and metric come straight from the
        /// row, so there is no null-sensor fallback, and rule-device rows are used with no delete
        /// filter.
        /// </summary>
        public DeviceSensorTriggerResponse CreateDeviceSensorTrigger(SensorTriggerSql sensorTrigger)
        {
            // Overwritten by each conversion; the value left after the offset call sets the
            // setpoint entry's target unit and rounding.
            UnitOfMeasure unit;
            var value = _sensorReadingConverter.GetConvertedValue(sensorTrigger.Value, sensorTrigger.ParticleSensor, sensorTrigger.CalibrationUnitOfMeasure, sensorTrigger.CalibrationDataPointMetric, out unit, false);
            var resetValue = _sensorReadingConverter.GetConvertedValue(sensorTrigger.ResetThreshold, sensorTrigger.ParticleSensor, sensorTrigger.CalibrationUnitOfMeasure, sensorTrigger.CalibrationDataPointMetric, out unit, false);

            var offsetValue = _sensorReadingConverter.GetConvertedValue(sensorTrigger.SetPointOffset, sensorTrigger.ParticleSensor, sensorTrigger.CalibrationUnitOfMeasure, sensorTrigger.CalibrationDataPointMetric, out unit, true);
            // Same calculation as the entity overload: Item1 becomes the setpoint, Item2 the
            // deadband.
            Tuple<decimal, decimal> calculatedValues = DeviceSensorTrigger.CalculateSetPointValues(value, resetValue, offsetValue);

            decimal deadband = Math.Round(calculatedValues.Item2, 2);

            decimal setpointValue = Math.Round(calculatedValues.Item1, 2);

            // Null offset becomes zero before the .Value read in the response.
            offsetValue = offsetValue.HasValue ? offsetValue.Value : 0;

            // The setpoint entry replaces the computed setpoint only when Setpoints is loaded and
            // holds this setpoint type.
            if (sensorTrigger.SetpointOption.HasSetpoint() && Setpoints != null)
            {
                SetPointEntry entry = Setpoints.FirstOrDefault(x => x.SetpointType == sensorTrigger.SetpointOption.Value);

                if (entry != null)
                {
                    setpointValue = Math.Round(SensorReadingConverter.ConvertToSpecificUom(entry.Value,
                                                                                           entry.SetpointType.SetpointDefaultUOM(),
                                                                                           unit,
                                                                                           entry.SetpointType.SetpointDefaultDataPointMetric()),
                                               UnitOfMeasureExtensions.Precision(unit));
                }
            }

            // Rule-device lists are deferred Selects over the row's collection and line up by
            // index.
            return new DeviceSensorTriggerResponse
            {
                Id = sensorTrigger.Guid,
                RuleGroupId = sensorTrigger.RuleGroupId,
                DeviceId = sensorTrigger.DeviceId,
                DosingRecipeId = sensorTrigger.DosingRecipeId,
                SensorId = sensorTrigger.SensorId,
                ParticleSensorId = (int)sensorTrigger.ParticleSensor,
                CropSteeringProgramId = sensorTrigger.CropSteeringProgramId,
                DayNightOption = sensorTrigger.DayNightOption,
                ComparisonType = sensorTrigger.ComparisonType,
                Throttle = sensorTrigger.Throttle,
                BacnetValue = getConvertedBacnetValue(sensorTrigger.BacnetValue, sensorTrigger.UnitOfMeasure, sensorTrigger.DataPointMetric),
                MinimumDuration = sensorTrigger.MinimumDuration,
                MinRunDuration = sensorTrigger.MinRunDuration,
                MaxRunDuration = sensorTrigger.MaxRunDuration,
                MaxRunForceOff = sensorTrigger.MaxRunForceOff,
                StartTime = sensorTrigger.StartTime,
                EndTime = sensorTrigger.EndTime,
                IsOverride = sensorTrigger.IsOverride,
                IsProportionalControl = sensorTrigger.IsProportionalControl,
                PropControlStartingThrottle = sensorTrigger.PropControlStartingThrottle,
                PropControlRefreshRate = sensorTrigger.PropControlRefreshRate,
                IsActive = sensorTrigger.IsActive,
                IsAdaptiveLightDimming = sensorTrigger.IsAdaptiveLightDimming,
                DisplayName = sensorTrigger.DisplayName,
                AdditionalDeviceIds = sensorTrigger.RuleDevices?.Select(d => d.DeviceId),
                AdditionalThrottles = sensorTrigger.RuleDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = sensorTrigger.RuleDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.UnitOfMeasure, d.DataPointMetric)),
                SetpointOption = sensorTrigger.MappedSetpointOption,
                SetpointValue = setpointValue,
                Deadband = deadband,
                SetpointOffset = offsetValue.Value, //This is set to 0 above if it's null
            };
        }

        /// <summary>
        /// Entity overload; rule devices with a DeleteTimestamp are left out, and SetpointOption is
        /// copied straight from the timer.
        /// </summary>
        public DeviceTimerResponse CreateDeviceTimer(DeviceTimer timer)
        {
            Operational.RuleDevice[] additionalDevices = timer.RuleDevices?.Where(d => !d.DeleteTimestamp.HasValue).ToArray();

            // Frequency, Duration and the timestamps are copied as stored; only BACnet values are
            // converted.
            return new DeviceTimerResponse
            {
                Id = timer.Guid,
                RuleGroupId = timer.RuleGroup?.Guid ?? Guid.Empty,
                DeviceId = timer.Device?.Guid,
                DosingRecipeId = timer.DosingRecipe?.Guid,
                CropSteeringProgramId = timer.CropSteeringProgram?.Guid,
                DayNightOption = timer.DayNightOption,
                StartTime = timer.StartTime,
                EndTime = timer.EndTime,
                StartTimestamp = timer.StartTimestamp,
                SyncTime = timer.SyncTime,
                Frequency = timer.Frequency,
                Duration = timer.Duration,
                Throttle = timer.Throttle,
                BacnetValue = getConvertedBacnetValue(timer.BacnetValue, timer.Device?.BacnetDevice),
                IsActive = timer.IsActive,
                DisplayName = timer.DisplayName,
                AdditionalDeviceIds = additionalDevices?.Select(d => d.Device.Guid),
                AdditionalThrottles = additionalDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = additionalDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.Device?.BacnetDevice)),
                SetpointOption = timer.SetpointOption
            };
        }

        /// <summary>
        /// SQL-row overload; SetpointOption is not set here, so it keeps the response type's
        /// default.
        /// </summary>
        public DeviceTimerResponse CreateDeviceTimer(TimerSql timer)
            => new DeviceTimerResponse
            {
                Id = timer.Guid,
                RuleGroupId = timer.RuleGroupId,
                DeviceId = timer.DeviceId,
                DosingRecipeId = timer.DosingRecipeId,
                CropSteeringProgramId = timer.CropSteeringProgramId,
                DayNightOption = timer.DayNightOption,
                StartTime = timer.StartTime,
                EndTime = timer.EndTime,
                StartTimestamp = timer.StartTimestamp,
                SyncTime = timer.SyncTime,
                Frequency = timer.Frequency,
                Duration = timer.Duration,
                Throttle = timer.Throttle,
                BacnetValue = getConvertedBacnetValue(timer.BacnetValue, timer.UnitOfMeasure, timer.DataPointMetric),
                IsActive = timer.IsActive,
                DisplayName = timer.DisplayName,
                AdditionalDeviceIds = timer.RuleDevices?.Select(d => d.DeviceId),
                AdditionalThrottles = timer.RuleDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = timer.RuleDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.UnitOfMeasure, d.DataPointMetric))
            };

        /// <summary>
        /// Parts without a DeleteTimestamp are ordered by their device's name, so Device must be
        /// loaded on each. A recipe with no part collection gets an empty list, not null.
        /// </summary>
        public DosingRecipeResponse CreateDosingRecipe(DosingRecipe dosingRecipe)
        {
            IEnumerable<DosingRecipePartResponse> parts = dosingRecipe.DosingRecipeParts?.Where(p => !p.DeleteTimestamp.HasValue).OrderBy(p => p.Device.Name).Select(
                p => new DosingRecipePartResponse
                {
                    DeviceId = p.Device.Guid,
                    MillilitersPerGallon = p.MillilitersPerGallon,
                    ExcludeFromScale = p.ExcludeFromScale,
                    NutrientCostPerGallon = p.NutrientCostPerGallon
                });

            // Null target TDS stays null; a set one is converted as a water TDS reading.
            decimal? targetTds = null;

            if (dosingRecipe.TargetTds.HasValue)
            {
                targetTds = _sensorReadingConverter.GetConvertedValue(dosingRecipe.TargetTds.Value, ParticleSensor.WaterTds);
            }

            // ScaleFactor defaults to 1.0 when unset, so a recipe without a scale factor is
            // treated as unscaled.
            return new DosingRecipeResponse
            {
                Id = dosingRecipe.Guid,
                DatabaseId = dosingRecipe.Id,
                Name = dosingRecipe.Name,
                ControllerDeviceId = dosingRecipe.Container?.DeviceId,
                TargetTds = targetTds,
                TargetPh = dosingRecipe.targetPh,
                ScaleFactor = dosingRecipe.ScaleFactor ?? 1.0m,
                Parts = parts?.ToList() ?? new List<DosingRecipePartResponse>()
            };
        }

        /// <summary>
        /// Only a SQL-row overload exists; additional-device lists line up by index and include
        /// each device's override flag.
        /// </summary>
        public ManualTaskResponse CreateManualTask(ManualTaskSql manualTask)
            => new ManualTaskResponse
            {
                Id = manualTask.Guid,
                DatabaseId = manualTask.Id,
                RuleGroupId = manualTask.RuleGroupId,
                DeviceId = manualTask.DeviceId,
                DosingRecipeId = manualTask.DosingRecipeId,
                Duration = manualTask.Duration,
                Throttle = manualTask.Throttle,
                BacnetValue = getConvertedBacnetValue(manualTask.BacnetValue, manualTask.UnitOfMeasure, manualTask.DataPointMetric),
                IsDeviceOverride = manualTask.IsDeviceOverride,
                IsActive = manualTask.IsActive,
                DisplayName = manualTask.DisplayName,
                AdditionalDeviceIds = manualTask.RuleDevices?.Select(d => d.DeviceId),
                AdditionalThrottles = manualTask.RuleDevices?.Select(d => d.Throttle),
                AdditionalBacnetValues = manualTask.RuleDevices?.Select(d => getConvertedBacnetValue(d.BacnetValue, d.UnitOfMeasure, d.DataPointMetric)),
                AdditionalIsDeviceOverrides = manualTask.RuleDevices?.Select(d => d.IsDeviceOverride)
            };

        /// <summary>
        /// Maps a module with its sensors, devices, motor control and aggregation options.
        /// container is the shared controller when isShared is true; otherwise the module's own
        /// container supplies ContainerGuid. firmwareOptions decides PAR calibration support for
        /// sensors and motor positioning for devices; isMultiRoom is copied as it is.
        /// </summary>
        public ModuleResponse CreateModule(Module module, bool disableDeviceLevelRules, bool isShared, Operational.Container container = null, ControllerFirmwareOptions firmwareOptions = new ControllerFirmwareOptions(), bool isMultiRoom = false)
        {
            // Materialized because the array is read twice: for the grow-medium check and for the
            // sensor list.
            Sensor[] sensors =
                module.Sensors.Where(s => !s.DeleteTimestamp.HasValue)
                      .OrderBy(s => s.SortId)
                      .ThenBy(getSensorSubSortValue)
                      .ToArray();

            // Ordered by SortId then Id before the delete filter; the order is the same either
            // way, and the query stays deferred.
            IEnumerable<Device> devices = module.Devices.OrderBy(d => d.SortId)
                                                .ThenBy(d => d.Id)
                                                .Where(s => !s.DeleteTimestamp.HasValue);

            var allowsAggregation = module.ProductType.AllowsAggregation(module.VendorProductName);

            IEnumerable<byte> availableDeviceTypes = null;

            // Shared modules and device-proxy modules report null AvailableDeviceTypes; others get
            // the types for the module with no particular device.
            if (!isShared && module.ProductType != ProductType.GrowNetDeviceProxy)
                availableDeviceTypes = getAvailableDeviceTypes(module, null);

            // An empty array rather than null when no modules are linked.
            IEnumerable<string> linkedModuleSerialNos = module.LinkedModules?.Select(m => m.SerialNumber) ?? new string[0];

            // A module gets StandaloneContainerGuid only when its controller's product subtype is
            // a standalone link and the module itself is of the StandaloneLink product type;
            // otherwise the value is null.
            bool isStandaloneLinkController = module.Container?.ProductInventory?.ProductSubtype.IsStandaloneLink() ?? false;
            bool isStandaloneLinkModule = module.ProductType == ProductType.StandaloneLink;
            Guid? standaloneContainerGuid = isStandaloneLinkController && isStandaloneLinkModule ? module.Container?.Guid : null;

            // ProductInventory and its Product must be loaded. Sensors and Devices are deferred,
            // so CreateSensor and CreateDevice run when the response is enumerated.
            return new ModuleResponse
            {
                Guid = module.Guid,
                ContainerGuid = container?.Guid ?? module.Container?.Guid,
                ProductType = module.ProductInventory.Product.ProductType,
                ProductSubtype = module.ProductInventory.ProductSubtype,
                ModuleGroupId = module.ModuleGroup?.Guid,
                Name = module.Name,
                SerialNumber = module.SerialNumber,
                LinkedModules = linkedModuleSerialNos,
                GrowMedium = getIrrigationControllerGrowMedium(module, sensors),
                SoilECType = module.SoilECType,
                Sensors = sensors.Select(s => CreateSensor(s, firmwareOptions.WeatherStationParCalibration)),
                Devices = devices.Select(d => CreateDevice(d, disableDeviceLevelRules, firmwareOptions.MotorControlPositioning, isShared)),
                MotorControl = CreateMotorControl(module.MotorControl, module.Guid),
                AggregateModuleId = module.AggregateModule?.Guid,
                AllowsAggregation = allowsAggregation,
                IsAggregate = module.IsAggregate,
                AvailableAggregateParentModules = getAvailableAggregateParentModules(module),
                AvailableAggregateChildModules = getAvailableAggregateChildModules(module),
                IsHidden = module.IsHidden,
                SupportsOfflineAlerts = module.SupportsOfflineAlerts,
                EnableOfflineAlerts = module.EnableOfflineAlerts,
                AvailableDeviceTypes = availableDeviceTypes,
                GroupName = getModuleGroupName(module),
                VendorProductName = module.VendorProductName,
                SortId = module.SortId,
                FlowRatePulsesPerGallon = module.FlowRatePulsesPerGallon,
                IsMultiRoom = isMultiRoom,
                ThermostatSourceSensorId = module.ThermostatSourceSensor?.Guid,
                DisplayUnitId = module.DisplayUnitId,
                StandaloneContainerGuid = standaloneContainerGuid
            };
        }

        /// <summary>
        /// Slim module view. fidelity is tested by substring, so "sensors,devices" adds both lists
        /// and any other text adds neither.
        /// </summary>
        ModuleSlimResponse createModuleSlim(Module module, string fidelity)
        {
            var response = new ModuleSlimResponse
            {
                Guid = module.Guid,
                ProductType = module.ProductInventory.Product.ProductType,
                ProductSubtype = module.ProductInventory.ProductSubtype,
                Name = module.Name,
            };

            // Same filter and order as CreateModule: SortId first, then the sub-sort value from
            // getSensorSubSortValue.
            if (fidelity.Contains("sensors"))
            {
                IOrderedEnumerable<Sensor> sensors = module.Sensors.Where(s => !s.DeleteTimestamp.HasValue)
                                                           .OrderBy(s => s.SortId)
                                                           .ThenBy(getSensorSubSortValue);
                response.Sensors = sensors.Select(createSensorSlim);
            }

            // Devices are filtered first and then ordered by SortId and Id, matching
            // CreateModule's order.
            if (fidelity.Contains("devices"))
            {
                IOrderedEnumerable<Device> devices = module.Devices.Where(s => !s.DeleteTimestamp.HasValue)
                                                           .OrderBy(d => d.SortId)
                                                           .ThenBy(d => d.Id);
                response.Devices = devices.Select(createDeviceSlim);
            }

            return response;
        }

        /// <summary>
        /// A module without motor control maps to null; when one is present, both OpenDevice and
        /// CloseDevice must be loaded.
        /// </summary>
        public MotorControlResponse CreateMotorControl(MotorControl motorControl, Guid moduleId)
        {
            if (motorControl == null)
            {
                return null;
            }

            return new MotorControlResponse
            {
                ModuleId = moduleId,
                OpenDeviceId = motorControl.OpenDevice.Guid,
                OpenDuration = motorControl.OpenDuration,
                CloseDeviceId = motorControl.CloseDevice.Guid,
                CloseDuration = motorControl.CloseDuration
            };
        }

        /// <summary>
        /// The description comes from the product type, not the product row; the connection string
        /// is copied through only when the caller supplies one.
        /// </summary>
        public ProductInventoryResponse CreateProductInventory(ProductInventory productInventory, string deviceConnectionString = null)
        {
            Product product = productInventory.Product;
            ProductType productType = product.ProductType;

            return new ProductInventoryResponse
            {
                Product = new ProductResponse
                {
                    ProductType = productType,
                    ProductSubtype = productInventory.ProductSubtype,
                    Name = product.Name,
                    Description = productType.ToDescription()
                },
                SerialNumber = productInventory.SerialNumber,
                Ssid = productInventory.PhotonSsid,
                DeviceConnectionString = deviceConnectionString
            };
        }

        /// <summary>
        /// Folder, container and room are optional; each id is null when its navigation is null.
        /// </summary>
        public RuleGroupResponse CreateRuleGroup(RuleGroup ruleGroup)
            => new RuleGroupResponse
            {
                Id = ruleGroup.Guid,
                Name = ruleGroup.Name,
                IsActive = ruleGroup.IsActive,
                RuleGroupFolderId = ruleGroup.RuleGroupFolder?.Guid,
                ContainerId = ruleGroup.Container?.Guid,
                RoomId = ruleGroup.Room?.Guid
            };

        public RuleGroupFolderResponse CreateRuleGroupFolder(RuleGroupFolder ruleGroupFolder)
            => RuleGroupFolderResponse.FromRuleGroupFolder(ruleGroupFolder);

        /// <summary>
        /// Maps a camera schedule to its id, device id and snapshot time.
        /// </summary>
        public NestCameraScheduleResponse CreateNestCameraSchedule(NestCameraSchedule schedule)
            => new NestCameraScheduleResponse
            {
                Id = schedule.Guid,
                NestDeviceId = schedule.NestDeviceId,
                SnapshotTime = schedule.SnapshotTime
            };

        /// <summary>
        /// Builds a sensor response with display-unit metadata. The suffix and min/max range come
        /// from the converter for the sensor type and calibration. The calibration intercept is
        /// rescaled between Fahrenheit and Celsius. Manual-adjustment and scaling capabilities come
        /// from the sensor type, vendor product name and firmware version.
        /// </summary>
        public SensorResponse CreateSensor(Sensor sensor, bool supportsWeatherStationParCalibration = false)
        {
            float? calibrationIntercept = sensor.CalibrationIntercept;
            string readingSuffix = _sensorReadingConverter.GetSuffix(sensor.ParticleSensor, sensor.CalibrationUnitOfMeasure, sensor.CalibrationDataPointMetric);

            decimal minRange = _sensorReadingConverter.GetMinRange(sensor.ParticleSensor, sensor.CalibrationUnitOfMeasure, sensor.CalibrationDataPointMetric);
            decimal maxRange = _sensorReadingConverter.GetMaxRange(sensor.ParticleSensor, sensor.CalibrationUnitOfMeasure, sensor.CalibrationDataPointMetric);

            // Any temperature sensor counts as Fahrenheit-calibrated whatever its
            // CalibrationUnitOfMeasure, so for such sensors the first branch below wins whenever
            // the converter uses Celsius.
            bool isFahrenheitCalibration = sensor.ParticleSensor.IsTemperatureSensor() || sensor.CalibrationUnitOfMeasure == UnitOfMeasure.Fahrenheit;
            bool isCelsiusCalibration = sensor.CalibrationUnitOfMeasure == UnitOfMeasure.Celsius;

            // Only the scale factor is applied, with no 32-degree shift, because the intercept is
            // treated as a difference. A Fahrenheit intercept of 3.6 becomes 2.0 in Celsius, and a
            // Celsius intercept of 2.0 becomes 3.6 in Fahrenheit.
            if (isFahrenheitCalibration &&
                _sensorReadingConverter.TemperatureUnitOfMeasure == UnitOfMeasure.Celsius)
            {
                calibrationIntercept = calibrationIntercept / 1.8f;
            }
            else if (isCelsiusCalibration &&
                     _sensorReadingConverter.TemperatureUnitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                calibrationIntercept = calibrationIntercept * 1.8f;
            }

            // A sensor with no module uses ProductType.Unknown for both the controller and module
            // product types in the capability checks.
            var props = sensor.Module?.ControllerProductType ?? Operational.ProductType.Unknown;
            var sensorModuleType = sensor.Module?.ProductType ?? Operational.ProductType.Unknown;
            string vendorProductName = sensor.Module?.VendorProductName;
            // Firmware version 0 is used when the module, container or version is missing.
            bool allowManualAdjustment = sensor.ParticleSensor.AllowManualAdjustment(sensor.Module?.Container?.FirmwareVersion ?? 0, null, vendorProductName, supportsWeatherStationParCalibration, sensor.CalibrationDataPointMetric);
            bool allowProportionalControl = sensor.ParticleSensor.AllowProportionalControl(sensor.CalibrationDataPointMetric);
            float manualAdjustmentRange = sensor.ParticleSensor.GetManualAdjustmentRange(vendorProductName, sensor.CalibrationDataPointMetric);
            float manualAdjustmentStepValue = sensor.ParticleSensor.GetManualAdjustmentStepValue(vendorProductName, sensor.CalibrationDataPointMetric);

            // Alerts keep only those whose rule group and own row carry no DeleteTimestamp and
            // which are not tied to a crop steering program; RuleGroup must therefore be loaded on
            // every alert. UnitOfMeasure depends only on the sensor type, not on its calibration
            // unit.
            return new SensorResponse
            {
                Guid = sensor.Guid,
                ModuleId = sensor.Module?.Guid ?? Guid.Empty,
                Name = sensor.Name,
                ParticleSensor = sensor.ParticleSensor,
                SensorType = sensor.SensorType,
                CalibrationSlope2 = sensor.CalibrationSlope2,
                CalibrationSlope = sensor.CalibrationSlope,
                CalibrationIntercept = calibrationIntercept,
                CalibrationValue = sensor.CalibrationValue,
                CalibrationUnitOfMeasure = sensor.CalibrationUnitOfMeasure,
                CalibrationDataPointMetric = sensor.CalibrationDataPointMetric,
                CalibrationSensorType = sensor.CalibrationSensorType,
                GrowMedium = sensor.GrowMedium,
                SoilEcType = sensor.SoilECType,
                UniversalInputType = sensor.UniversalInputType,
                ReadingSuffix = readingSuffix,
                MinRange = minRange,
                MaxRange = maxRange,
                AbbreviatedReadingField = sensor.ParticleSensor.ToAbbreviated(),
                Alerts = sensor.SensorAlerts?.Where(a => !a.RuleGroup.DeleteTimestamp.HasValue && !a.DeleteTimestamp.HasValue && !a.CropSteeringProgramId.HasValue).Select(CreateSensorAlert).ToList(),
                SerialNumber = sensor.SerialNumber,
                AllowManualAdjustment = allowManualAdjustment,
                ManualAdjustmentRange = manualAdjustmentRange,
                ManualAdjustmentStepValue = manualAdjustmentStepValue,
                AllowProportionalControl = allowProportionalControl,
                SupportsCurrentLoopScaling = sensor.SupportsCurrentLoopScaling(),
                SupportsAnalogVoltageScaling = sensor.SupportsAnalogVoltageScaling(props),
                SupportsPercentageScaling = sensor.SupportsPercentageScaling(),
                SupportsResistanceScaling = sensor.SupportsResistanceScaling(),
                SupportsGrowNetScaling = sensor.SupportsGrowNetScaling(sensorModuleType, vendorProductName),
                SensorGroup = sensor.SensorGroup,
                UnitOfMeasure = _sensorReadingConverter.GetUnitOfMeasureForParticleSensor(sensor.ParticleSensor),
                SortId = sensor.SortId,
                ModuleProductType = sensor.Module?.ProductType
            };
        }

        /// <summary>
        /// Slim sensor view with identity and type only; used by module and room slim mappings.
        /// </summary>
        SensorSlimResponse createSensorSlim(Sensor sensor)
            => new SensorSlimResponse
            {
                Guid = sensor.Guid,
                Name = sensor.Name,
                ParticleSensor = sensor.ParticleSensor
            };

        /// <summary>
        /// Sensor must be loaded. The threshold is converted into the sensor's display unit and
        /// rounded to that unit's precision; a null conversion result is reported as 0. Only email
        /// group assignments without a DeleteTimestamp are listed.
        /// </summary>
        public SensorAlertResponse CreateSensorAlert(SensorAlert alert)
        {
            IEnumerable<Guid> emailGroupIds = alert.EmailGroupAssignments
                                                   .Where(a => !a.DeleteTimestamp.HasValue)
                                                   .Select(a => a.EmailGroup.Guid);

            UnitOfMeasure unit;
            decimal? threshold = _sensorReadingConverter.GetConvertedValue(alert.Threshold,
                                                                           alert.Sensor.ParticleSensor,
                                                                           alert.Sensor.CalibrationUnitOfMeasure,
                                                                           alert.Sensor.CalibrationDataPointMetric,
                                                                           out unit,
                                                                           false);

            return new SensorAlertResponse
            {
                Id = alert.Guid,
                RuleGroupId = alert.RuleGroup?.Guid ?? Guid.Empty,
                DayNightOption = alert.DayNightOption,
                ComparisonType = alert.ComparisonType,
                Threshold = Math.Round(threshold ?? 0.0m, UnitOfMeasureExtensions.Precision(unit)),
                MinimumDuration = alert.MinimumDuration,
                StartTime = alert.StartTime,
                EndTime = alert.EndTime,
                EmailAddresses = alert.EmailAddresses,
                EmailGroupIds = emailGroupIds,
                SendPushNotifications = alert.SendPushNotifications,
                IsActive = alert.IsActive,
                SensorId = alert.Sensor.Guid
            };
        }

        /// <summary>
        /// Only items without a DeleteTimestamp are mapped; Items is a deferred Select over that
        /// array.
        /// </summary>
        public DashboardResponse CreateDashboard(Operational.Dashboard dashboard)
        {
            DashboardItem[] items = dashboard.Items.Where(item => !item.DeleteTimestamp.HasValue).ToArray();
            return new DashboardResponse
            {
                Id = dashboard.Guid,
                OrganizationId = dashboard.Organization?.Guid,
                ContainerId = dashboard.Container?.Guid,
                Name = dashboard.Name,
                ChartDuration = dashboard.ChartDuration,
                Items = items.Select(CreateDashboardItem)
            };
        }

        /// <summary>
        /// Dashboard must be loaded on the item. Options is the parsed JSON object, null for empty
        /// text, or an error string when the text is not valid JSON.
        /// </summary>
        public DashboardItemResponse CreateDashboardItem(DashboardItem item)
            => new DashboardItemResponse
            {
                Id = item.Guid,
                DashboardId = item.Dashboard.Guid,
                Type = item.Type,
                X = item.XPosition,
                Y = item.YPosition,
                W = item.Width,
                H = item.Height,
                Layer = item.Layer,
                DeviceId = item.DeviceId,
                SensorId = item.SensorId,
                TaskId = item.TaskId,
                CustomName = item.CustomName,
                Options = getDashboardItemOptions(item.Options)
            };

        /// <summary>
        /// Collects the source links of each sensor on the aggregate module. Only each link's own
        /// DeleteTimestamp is checked; the parent sensors are not filtered. The module itself is
        /// mapped with device-level rules disabled and as not shared.
        /// </summary>
        public AggregateModuleResponse CreateAggregateModule(Module aggregateModule)
        {
            var aggregateSensors = new List<Api.AggregateSensor>();

            foreach (Sensor parentSensor in aggregateModule.Sensors)
            {
                // Each link must have both sensors loaded along with their modules, since module
                // and sensor ids and serial numbers are read directly.
                foreach (Operational.AggregateSensor aggregateSensor in parentSensor.AggregateFromSensors)
                {
                    if (aggregateSensor.DeleteTimestamp.HasValue)
                    {
                        continue;
                    }

                    aggregateSensors.Add(new Api.AggregateSensor
                    {
                        Id = aggregateSensor.Guid,
                        ModuleId = aggregateSensor.Sensor.Module.Guid,
                        AggregateFromModuleId = aggregateSensor.AggregateFromSensor.Module.Guid,
                        SensorId = aggregateSensor.Sensor.Guid,
                        SensorSerialNumber = aggregateSensor.Sensor.SerialNumber,
                        AggregateFromSensorId = aggregateSensor.AggregateFromSensor.Guid,
                        AggregateFromSensorSerialNumber = aggregateSensor.AggregateFromSensor.SerialNumber
                    });
                }
            }

            return new AggregateModuleResponse
            {
                AggregateModule = CreateModule(aggregateModule, true, false),
                AggregateSensors = aggregateSensors
            };
        }

        /// <summary>
        /// Maps an entity task. Due, completed and started timestamps are rebuilt from their ticks
        /// with kind UTC, which relabels them without shifting the time. Notes and images are added
        /// only when slim is false.
        /// </summary>
        public UserTaskResponse CreateUserTask(UserTask userTask, bool slim = true)
        {
            // Status is the enum name in lower case, and completion fields start empty and are
            // filled only for completed tasks.
            var result = new UserTaskResponse
            {
                RequestedCustomerId = userTask.RequestedCustomer.UserId,
                CompletedCustomerId = default(Guid?),
                CompletedTimestamp = null,
                Description = userTask.Description,
                Priority = userTask.Priority,
                Title = userTask.Title,
                Id = userTask.Guid,
                Status = userTask.Status.ToString().ToLower(),
                PriorNotificationMinutes = userTask.PriorNotificationMinutes
            };

            if (userTask.AssignedCustomer != null)
            {
                result.AssignedCustomerId = userTask.AssignedCustomer.UserId;
            }

            if (userTask.DueTimestamp.HasValue)
            {
                result.DueTimestamp = new DateTime(userTask.DueTimestamp.Value.Ticks, DateTimeKind.Utc);
            }

            if (userTask.AvailableTimestamp.HasValue)
            {
                result.AvailableTimestamp = userTask.AvailableTimestamp;
            }

            // A completed task must have CompletedCustomer loaded and CompletedTimestamp set; a
            // missing timestamp makes .Value throw InvalidOperationException.
            if (userTask.IsCompleted)
            {
                result.CompletedCustomerId = userTask.CompletedCustomer.UserId;
                result.CompletedTimestamp = new DateTime(userTask.CompletedTimestamp.Value.Ticks, DateTimeKind.Utc);
            }

            if (userTask.StartedTimestamp.HasValue)
            {
                result.StartedTimestamp = new DateTime(userTask.StartedTimestamp.Value.Ticks, DateTimeKind.Utc);
            }

            if (userTask.DurationSeconds.HasValue)
            {
                // Seconds are turned into a TimeSpan, so 90 becomes one minute thirty seconds.
                result.Duration = new TimeSpan(0, 0, userTask.DurationSeconds.Value);
            }

            // RoomId is only a presence test; the Guid is read through the Room navigation, which
            // must then be loaded.
            if (userTask.RoomId.HasValue)
            {
                result.RoomId = userTask.Room.Guid;
            }

            if (!slim)
            {
                // An empty collection leaves Notes unset rather than an empty list; deleted notes
                // are dropped.
                if (userTask.Notes != null && userTask.Notes.Count() > 0)
                {
                    result.Notes = userTask.Notes.Where(x => !x.DeleteTimestamp.HasValue).Select(x => JournalNoteResponse.CreateFromEntity(x)).ToList();
                }

                // Images are mapped with the flag true; an empty collection leaves Data unset.
                if (userTask.Data != null && userTask.Data.Count() > 0)
                {
                    result.Data = userTask.Data.Where(x => !x.DeleteTimestamp.HasValue).Select(x => JournalImageResponse.CreateFromEntity(x, true)).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Container must be loaded. When slim is false, child rooms are mapped recursively (also
        /// non-slim), and devices and sensors whose own row and module carry no DeleteTimestamp are
        /// added.
        /// </summary>
        public RoomResponse CreateRoom(Room room, bool slim)
        {
            var result = new RoomResponse()
            {
                Id = room.Guid,
                Name = room.Name,
                Description = room.Description,
                SortId = room.SortId,
                GroupType = room.GroupType,
                AreaSqrft = room.AreaSqrft,
                ContainerId = room.Container.Guid,
                UsageType = room.UsageType
            };

            if (room.ParentRoom != null)
            {
                result.ParentRoomId = room.ParentRoom.Guid;
            }

            if (!slim)
            {
                if (room.ChildRooms != null)
                {
                    // Deferred and recursive: grandchildren are mapped only when this sequence is
                    // enumerated, ordered by SortId at each level.
                    result.ChildRooms = room.ChildRooms
                                            .Where(x => !x.DeleteTimestamp.HasValue)
                                            .OrderBy(x => x.SortId)
                                            .Select(x => CreateRoom(x, false));
                }

                if (room.Devices != null && room.Devices.Count() > 0)
                {
                    // Devices are mapped with device-level rules disabled and not shared. Distinct
                    // compares the mapped response objects by that type's equality.
                    result.Devices = room.Devices
                                         .Where(x => !x.DeleteTimestamp.HasValue && !x.Module.DeleteTimestamp.HasValue)
                                         .Select(x => CreateDevice(x, true, false, false))
                                         .Distinct()
                                         .ToList();
                }

                if (room.Sensors != null && room.Sensors.Count() > 0)
                {
                    // Sensors are mapped with the default PAR calibration flag, then passed
                    // through Distinct the same way as devices.
                    result.Sensors = room.Sensors
                                         .Where(x => !x.DeleteTimestamp.HasValue && !x.Module.DeleteTimestamp.HasValue)
                                         .Select(x => CreateSensor(x))
                                         .Distinct()
                                         .ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Slim room view. Child rooms are always added, whatever fidelity holds, and carry the
        /// same fidelity down the tree; sensors and devices are added only when fidelity contains
        /// their word.
        /// </summary>
        public RoomSlimResponse CreateRoomSlim(Room room, string fidelity)
        {
            var result = new RoomSlimResponse()
            {
                Id = room.Guid,
                Name = room.Name,
                ContainerId = room.Container.Guid,
                ContainerName = room.Container.Name,
                UsageType = room.UsageType
            };

            if (room.ParentRoom != null)
            {
                result.ParentRoomId = room.ParentRoom.Guid;
            }

            if (room.ChildRooms != null)
            {
                // Deferred recursion, ordered by SortId, with deleted child rooms dropped.
                result.ChildRooms = room.ChildRooms
                                        .Where(x => !x.DeleteTimestamp.HasValue)
                                        .OrderBy(x => x.SortId)
                                        .Select(x => CreateRoomSlim(x, fidelity));
            }

            // A sensor is listed only when neither it nor its module carries a DeleteTimestamp, so
            // Module must be loaded.
            if (fidelity.Contains("sensors"))
            {
                if (room.Sensors != null && room.Sensors.Any())
                {
                    result.Sensors = room.Sensors.Where(x => !x.DeleteTimestamp.HasValue && !x.Module.DeleteTimestamp.HasValue)
                                         .Select(createSensorSlim)
                                         .ToList();
                }
            }

            // Devices use the same filter as sensors and the same slim mapping as
            // createModuleSlim.
            if (fidelity.Contains("devices"))
            {
                if (room.Devices != null && room.Devices.Any())
                {
                    result.Devices = room.Devices
                                         .Where(x => !x.DeleteTimestamp.HasValue && !x.Module.DeleteTimestamp.HasValue)
                                         .Select(createDeviceSlim)
                                         .ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// View-row overload. The status comes from the view's calculated status, and tags are
        /// split out of one delimited string.
        /// </summary>
        public UserTaskResponse CreateUserTask(UserTasksTagged_View input)
        {
            UserTaskStatus status = input.CalculatedStatus;

            var result = new UserTaskResponse
            {
                RequestedCustomerId = input.RequestedCustomerGuid,
                CompletedCustomerId = default(Guid?),
                CompletedTimestamp = null,
                Description = input.Description,
                Priority = input.Priority,
                Title = input.Title,
                Id = input.Guid,
                Status = status.ToString().ToLower(),
                PriorNotificationMinutes = input.PriorNotificationMinutes,
            };

            // AssignedCustomerId stays unset when the view has no assignee.
            if (input.AssignedCustomerGuid.HasValue)
            {
                result.AssignedCustomerId = input.AssignedCustomerGuid;
            }

            if (input.DueTimestamp.HasValue)
            {
                result.DueTimestamp = new DateTime(input.DueTimestamp.Value.Ticks, DateTimeKind.Utc);
            }

            // Completion is detected by the completing customer id; CompletedTimestamp must then
            // be present or .Value throws InvalidOperationException.
            if (input.CompletedCustomerGuid.HasValue)
            {
                result.CompletedCustomerId = input.CompletedCustomerGuid.Value;
                result.CompletedTimestamp = new DateTime(input.CompletedTimestamp.Value.Ticks, DateTimeKind.Utc);
            }

            if (input.StartedTimestamp.HasValue)
            {
                result.StartedTimestamp = new DateTime(input.StartedTimestamp.Value.Ticks, DateTimeKind.Utc);
            }

            // Duration is already a TimeSpan here, unlike the seconds field in the entity
            // overload.
            if (input.Duration.HasValue)
            {
                result.Duration = input.Duration;
            }

            if (input.RoomId.HasValue)
            {
                result.RoomId = input.RoomGuid;
            }

            // Split on "::" with empty parts removed, so "a::b::" gives two tags, "a" and "b";
            // null or empty text leaves Tags unset.
            if (!string.IsNullOrEmpty(input.Tags))
            {
                result.Tags = input.Tags.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            }

            return result;
        }

        /// <summary>
        /// The parent entity type is exposed as its integer value.
        /// </summary>
        public EntityTagResponse CreateEntityTag(EntityTag input)
        {
            return new EntityTagResponse
            {
                Id = input.Guid,
                ParentEntityId = input.ParentEntityId,
                ParentEntityType = (int)input.ParentEntityType,
                Tag = input.TagValue
            };
        }

        /// <summary>
        /// When slim is false each setpoint template is sorted into one of five lists by its
        /// category; an unknown category throws ArgumentOutOfRangeException and stops the mapping.
        /// The room, when present, is mapped with the same slim flag.
        /// </summary>
        public BlueprintTemplateResponse CreateBlueprintTemplate(Blueprint input, bool slim = true)
        {
            var result = new BlueprintTemplateResponse
            {
                Id = input.Guid,
                Description = input.Description,
                Name = input.Name,
                State = input.State.ToString().ToLower(),
                StartTimestamp = input.StartTimestamp,
                EndTimestamp = input.EndTimestamp,
                IsTemplate = input.IsTemplate,
                RoomId = input.Room?.Guid
            };

            if (!slim)
            {
                // Relies on SetPoints being non-null and on the five response lists already
                // existing.
                foreach (SetpointTemplate setpoint in input.SetPoints)
                {
                    switch (setpoint.Category)
                    {
                        case BlueprintCategory.Light:
                            result.Lights.Add(LightSetPointResponse.Generate(setpoint));
                            break;
                        case BlueprintCategory.Environment:
                            result.Environment.Add(EnvironmentSetpointResponse.Generate(setpoint));
                            break;
                        case BlueprintCategory.Irrigation:
                            result.Irrigation.Add(IrrigationSetpointResponse.Generate(setpoint));
                            break;
                        case BlueprintCategory.Alert:
                            result.Alerts.Add(AlertSetpointResponse.Generate(setpoint));
                            break;
                        case BlueprintCategory.UserTask:
                            result.UserTasks.Add(UserTaskSetpointResponse.Generate(setpoint));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException($"Invalid Blueprint Category {setpoint.Category}");
                    }
                }
            }

            // Mapped by CreateRoom, so a non-slim template also brings the room's child rooms,
            // devices and sensors.
            if (input.Room != null)
            {
                result.Room = CreateRoom(input.Room, slim);
            }

            return result;
        }

        /// <summary>
        /// View-row overload with no setpoint lists or room object. The stored state is an integer
        /// cast to the enum; a value the enum does not define becomes its number as text.
        /// </summary>
        public BlueprintTemplateResponse CreateBlueprintTemplate(Blueprint_View input)
        {
            var state = (BlueprintState)input.State;

            var result = new BlueprintTemplateResponse
            {
                Id = input.Guid,
                Description = input.Description,
                Name = input.Name,
                State = state.ToString().ToLower(),
                StartTimestamp = input.StartTimestamp,
                EndTimestamp = input.EndTimestamp,
                IsTemplate = input.IsTemplate,
                BlueprintTemplateId = input.BlueprintTemplateGuid,
                BlueprintTemplateName = input.BlueprintTemplateName,
                RoomId = input.RoomGuid
            };

            return result;
        }

        /// <summary>
        /// Decides which other devices on one multi-device module are written together with a
        /// rule's primary device. When the primary device sits on this module, every live rule
        /// device there is returned. Otherwise only the lowest particle device on the module
        /// receives the rest: rule devices A, B and C on module M, called with particleDevice A,
        /// give [B, C], and called with B give empty lists. Throttles come back in the same order,
        /// with -1 for a null throttle.
        /// </summary>
        public static IList<ParticleDevice> GetAdditionalMultiDeviceModuleDevices(int moduleId, bool isMultiDeviceModule, Device primaryDevice, ParticleDevice particleDevice,
                                                                                  ICollection<Operational.RuleDevice> additionalRuleDevices, out IList<int> additionalThrottles)
        {
            // All is true for an empty collection, so a rule with no additional devices also takes
            // this early return. additionalRuleDevices must not be null.
            if (!isMultiDeviceModule || additionalRuleDevices.All(d => d.DeleteTimestamp.HasValue))
            {
                additionalThrottles = new List<int>();
                return new List<ParticleDevice>();
            }

            // Keeps only live rule devices whose module is a multi-device type; Device and Module
            // must be loaded.
            IEnumerable<Operational.RuleDevice> validRuleDevices = additionalRuleDevices.Where(d => !d.DeleteTimestamp.HasValue && d.Device.Module.ProductType.IsMultiDevice());

            if (primaryDevice.ModuleId == moduleId)
            {
                Operational.RuleDevice[] ruleDevicesOnThisModule = validRuleDevices.Where(d => d.Device.ModuleId == primaryDevice.ModuleId).ToArray();

                additionalThrottles = ruleDevicesOnThisModule.Select(d => d.Throttle ?? -1).ToList();

                return ruleDevicesOnThisModule.Select(d => d.Device.ParticleDevice).ToList();
            }

            // Chosen from all live rule devices on the module, without the multi-device filter.
            // When none sit on this module, FirstOrDefault yields the enum's default value.
            ParticleDevice firstParticleDevice = additionalRuleDevices.Where(d => !d.DeleteTimestamp.HasValue && d.Device.ModuleId == moduleId).Select(d => d.Device.ParticleDevice)
                                                                      .OrderBy(d => d)
                                                                      .FirstOrDefault();

            if (particleDevice == firstParticleDevice)
            {
                // Only devices above the lowest one are returned, so the lowest device is never
                // listed as its own additional device.
                Operational.RuleDevice[] ruleDevicesOnThisModule = validRuleDevices.Where(d => d.Device.ModuleId == moduleId && d.Device.ParticleDevice > firstParticleDevice).ToArray();

                additionalThrottles = ruleDevicesOnThisModule.Select(d => d.Throttle ?? -1).ToList();

                return ruleDevicesOnThisModule.Select(d => d.Device.ParticleDevice).ToList();
            }

            additionalThrottles = new List<int>();
            return new List<ParticleDevice>();
        }

        /// <summary>
        /// Joins the primary name and any additional names into a new list, skipping a null primary
        /// name or a null list.
        /// </summary>
        public static List<string> GetDescriptionDeviceNames(string deviceName, IEnumerable<string> additionalDeviceNames)
        {
            var names = new List<string>();
            if (deviceName != null)
            {
                names.Add(deviceName);
            }

            if (additionalDeviceNames != null)
            {
                names.AddRange(additionalDeviceNames);
            }

            return names;
        }

        /// <summary>
        /// Fills per-device inline dosing rates and returns the primary device's millilitres per
        /// gallon, or null when it has no part or there are no parts. additionalDevices and
        /// additionalThrottles are changed in place: every part whose device is not yet listed is
        /// appended with throttle -1. With listed [B], parts A 5, B 3, C 2 and primary A, the rates
        /// become [3, 5, 2], the devices [B, A, C], and 5 is returned.
        /// </summary>
        public static decimal? GetDosingRecipeParts(Device device, ICollection<DosingRecipePart> dosingRecipeParts,
                                                    IList<ParticleDevice> additionalDevices, IList<int> additionalThrottles,
                                                    out List<float> additionalInlineDosingRates)
        {
            // Always assigned before the null check, so the out value is an empty list rather than
            // null when parts are missing.
            additionalInlineDosingRates = new List<float>();

            // Attach secondary devices properly
            foreach (ParticleDevice particleDevice in additionalDevices)
            {
                // Rates for the devices already listed come first, in the list's order; a device
                // with no matching part gets rate 0.
                DosingRecipePart dosingRecipePart = dosingRecipeParts?.FirstOrDefault(p => p.Device.ParticleDevice == particleDevice);

                additionalInlineDosingRates.Add((float)(dosingRecipePart?.MillilitersPerGallon ?? 0));
            }

            if (dosingRecipeParts == null)
            {
                return null;
            }

            foreach (DosingRecipePart part in dosingRecipeParts)
            {
                ParticleDevice particleDevice = part.Device.ParticleDevice;

                // Checked against the list as it grows, so two parts on the same particle device
                // add it only once.
                if (additionalDevices.Contains(particleDevice))
                {
                    continue;
                }

                DosingRecipePart dosingRecipePart = dosingRecipeParts.FirstOrDefault(p => p.Device.ParticleDevice == particleDevice);

                // The appended device, throttle and rate keep all three lists the same length and
                // aligned by index.
                additionalDevices.Add(particleDevice);
                additionalThrottles.Add(-1);
                additionalInlineDosingRates.Add((float)(dosingRecipePart?.MillilitersPerGallon ?? 0));
            }

            // Matched by database DeviceId, not by particle device as in the loops above.
            DosingRecipePart dosingRecipePart1 = dosingRecipeParts.FirstOrDefault(p => p.DeviceId == device.Id);

            if (dosingRecipePart1 == null)
            {
                return null;
            }

            return dosingRecipePart1.MillilitersPerGallon;
        }

        /// <summary>
        /// Copies the inventory's edge-device identity, host name, stored password, serial number
        /// and MAC address into the response.
        /// </summary>
        public InventoriesResponse CreateInventoriesResponse(ProductInventory productInventory)
        {
            return new InventoriesResponse()
            {
                AzureEdgeDeviceId = productInventory.AzureEdgeDeviceId,
                Hostname = productInventory.Hostname,
                Credentials = productInventory.Password,
                SerialNumber = productInventory.SerialNumber,
                MacAddress = productInventory.MacAddress
            };
        }

        /// <summary>
        /// Maps vendor product names onto the group labels that CreateController sorts modules by;
        /// both name forms listed for each group give the same label. Any other name returns null.
        /// </summary>
        static string getModuleGroupName(Module module)
        {
            switch (module.VendorProductName)
            {
                // digital inputs
                case "BMT-DI4":
                case "BMT-F-DI4":
                    return "Digital Inputs";
                // digital outputs
                case "BMT-DO4":
                case "BMT-F-DO4":
                    return "Digital Outputs";
                // analog inputs
                case "BMT-CI4":
                case "BMT-SI4":
                case "BMT-F-CI4":
                case "BMT-F-SI4":
                    return "Analog Inputs";
                // analog outputs
                case "BMT-AO4":
                case "BMT-F-AO4":
                case "BMT-AOP4":
                case "BMT-F-AOP4":
                    return "Analog Outputs";
                // triac outputs
                case "BMT-TO4":
                case "BMT-F-TO4":
                    return "Triac Outputs";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only aggregate modules have child candidates: live modules in the same container, other
        /// than this one, that can aggregate into it. Null when the module is not an aggregate or
        /// its container or module list is not loaded.
        /// </summary>
        static IEnumerable<Guid> getAvailableAggregateChildModules(Module module)
        {
            if (!module.IsAggregate)
                return null;

            return module.Container?.Modules?
                         .Where(m => m != module && !m.DeleteTimestamp.HasValue)
                         .Where(m => m.CanAggregateTo(module))
                         .Select(m => m.Guid);
        }

        /// <summary>
        /// Candidate parents are live sibling aggregate modules that this module can aggregate
        /// into; the method is evaluated for every module, aggregate or not.
        /// </summary>
        static IEnumerable<Guid> getAvailableAggregateParentModules(Module module)
            => module.Container?.Modules?
                     .Where(m => m != module && !m.DeleteTimestamp.HasValue)
                     .Where(m => m.IsAggregate && module.CanAggregateTo(m))
                     .Select(m => m.Guid);

        /// <summary>
        /// Every missing input gets a neutral default. CreateModule passes a null device, so the
        /// particle device and interface type are None and the shared flag is false. Each returned
        /// type is cast to its byte value.
        /// </summary>
        IEnumerable<byte> getAvailableDeviceTypes(Module module, Device device)
        {
            ProductType productType = module?.ProductType ?? ProductType.Unknown;
            string vendorProductName = module?.VendorProductName;
            bool hasNutrientModule = module?.Container?.HasNutrientModule ?? false;
            bool enableInlineDosing = module?.Container?.EnableInlineDosing ?? false;
            ParticleDevice particleDevice = device?.ParticleDevice ?? ParticleDevice.None;
            InterfaceType interfaceType = device?.InterfaceType ?? InterfaceType.None;
            bool isShared = device?.IsShared ?? false;

            return _deviceTypeService.GetTypesForDevice(productType,
                                                        hasNutrientModule,
                                                        enableInlineDosing,
                                                        particleDevice,
                                                        interfaceType,
                                                        vendorProductName,
                                                        isShared)
                                     .Select(t => (byte)t);
        }

        /// <summary>
        /// Converts a numeric BACnet value from the device's unit to the converter's unit and
        /// rounds it to that unit's precision. An empty value, a missing device or unit, or text
        /// that is not a decimal is returned unchanged, so non-numeric commands pass through.
        /// </summary>
        string getConvertedBacnetValue(string bacnetValue, BacnetDevice bacnetDevice)
        {
            if (
                string.IsNullOrEmpty(bacnetValue) || bacnetDevice == null || !bacnetDevice.UnitOfMeasure.HasValue)
            {
                return bacnetValue;
            }

            decimal value;

            // decimal.TryParse and ToString below both use the current culture.
            if (!decimal.TryParse(bacnetValue, out value))
            {
                return bacnetValue;
            }

            return Math.Round(_sensorReadingConverter.GetConvertedValue(value, bacnetDevice), bacnetDevice.UnitOfMeasure.Precision()).ToString();
        }

        /// <summary>
        /// Offset counterpart: it needs the same BACnet value and unit to be present, and also a
        /// non-null offset, and returns null otherwise. The last argument marks the value as an
        /// offset for the converter.
        /// </summary>
        decimal? getConvertedBacnetValueOffset(string bacnetValue, BacnetDevice bacnetDevice, decimal? offset)
        {
            if (
                string.IsNullOrEmpty(bacnetValue) || bacnetDevice == null || !bacnetDevice.UnitOfMeasure.HasValue)
            {
                return null;
            }

            if (offset.HasValue == false)
                return null;

            return _sensorReadingConverter.GetConvertedValue(offset.Value, bacnetDevice, true);
        }

        /// <summary>
        /// SQL-row variant: the unit and metric come straight from the row, so only a missing unit,
        /// empty text or non-decimal text leaves the value unchanged.
        /// </summary>
        string getConvertedBacnetValue(string bacnetValue, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric)
        {
            if (
                string.IsNullOrEmpty(bacnetValue) || !unitOfMeasure.HasValue)
            {
                return bacnetValue;
            }

            decimal value;

            if (!decimal.TryParse(bacnetValue, out value))
            {
                return bacnetValue;
            }

            return Math.Round(_sensorReadingConverter.GetConvertedValue(value, unitOfMeasure.Value, dataPointMetric), unitOfMeasure.Precision()).ToString();
        }

        /// <summary>
        /// SQL-row offset variant; the unit returned through the out argument is discarded.
        /// </summary>
        decimal? getConvertedBacnetValueOffset(string bacnetValue, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric, decimal? offset)
        {
            if (
                string.IsNullOrEmpty(bacnetValue) || !unitOfMeasure.HasValue)
            {
                return null;
            }

            if (offset.HasValue == false)
                return null;

            UnitOfMeasure newUnit;
            return _sensorReadingConverter.GetConvertedValue(offset.Value, unitOfMeasure.Value, dataPointMetric, out newUnit, true);
        }

        /// <summary>
        /// Returns null for empty text, a parsed JObject for valid JSON, and the text "JSON Error:
        /// " plus the parser message when parsing throws JsonReaderException, so one bad item does
        /// not fail the whole dashboard.
        /// </summary>
        object getDashboardItemOptions(string optionsData)
        {
            if (string.IsNullOrEmpty(optionsData))
            {
                return null;
            }

            try
            {
                return JObject.Parse(optionsData);
            }
            catch (JsonReaderException e)
            {
                return "JSON Error: " + e.Message;
            }
        }

        /// <summary>
        /// Changes the rule device in place and returns the same instance. The adjusted throttle is
        /// cleared first so that a value from an earlier mapping does not linger when no setpoint
        /// applies.
        /// </summary>
        Operational.RuleDevice MergeWithSetpointValues(Operational.RuleDevice ruleDevice)
        {
            ruleDevice.SetAdjustedThrottle(null);

            // Without a setpoint option or loaded Setpoints, BacnetValue, throttle and offset keep
            // their stored values.
            if (ruleDevice.SetPointOptions.HasSetpoint() && Setpoints != null)
            {
                var option = ruleDevice.SetPointOptions.Value;

                var bacnetValueFull = getConvertedBacnetValue(ruleDevice.BacnetValue, ruleDevice.Device?.BacnetDevice);
                var offsetFull = getConvertedBacnetValueOffset(ruleDevice.BacnetValue, ruleDevice.Device?.BacnetDevice, ruleDevice.SetPointOffset);
                // The raw stored BacnetValue is passed; a matching non-throttle setpoint replaces
                // it with the setpoint value, and a throttle setpoint scales the throttle.
                var results = CalculateBacNetAndThrottle(option, ruleDevice.BacnetValue, ruleDevice.Throttle);
                ruleDevice.BacnetValue = results.Item1;
                ruleDevice.SetAdjustedThrottle(results.Item2);
                // The offset is replaced by its converted form; null when the device has no BACnet
                // unit or no offset.
                ruleDevice.SetPointOffset = offsetFull;
            }

            return ruleDevice;
        }

        /// <summary>
        /// SQL-row counterpart with the same in-place changes, using the row's own unit and metric
        /// for the offset conversion.
        /// </summary>
        RuleDeviceSql MergeWithSetpointValues(RuleDeviceSql ruleDevice)
        {
            ruleDevice.SetSetpointAdjustedThrottle(null);

            if (ruleDevice.SetPointOptions.HasSetpoint() && Setpoints != null)
            {
                var option = ruleDevice.SetPointOptions.Value;

                var bacnetValueFull = getConvertedBacnetValue(ruleDevice.BacnetValue, ruleDevice.UnitOfMeasure, ruleDevice.DataPointMetric);
                var offsetFull = getConvertedBacnetValueOffset(ruleDevice.BacnetValue, ruleDevice.UnitOfMeasure, ruleDevice.DataPointMetric, ruleDevice.SetPointOffset);
                // Deconstruction of the returned Tuple works through the standard Tuple
                // deconstruction extensions.
                var (newBac, newThrottle) = CalculateBacNetAndThrottle(option, ruleDevice.BacnetValue, ruleDevice.Throttle);
                ruleDevice.BacnetValue = newBac;
                ruleDevice.SetSetpointAdjustedThrottle(newThrottle);
                ruleDevice.SetPointOffset = offsetFull;
            }

            return ruleDevice;
        }

        /// <summary>
        /// Returns the BACnet value and throttle to write for a setpoint-linked rule. Both inputs
        /// come back unchanged when there is no setpoint option, no Setpoints or no matching entry.
        /// Non-throttle setpoints replace the value with the entry converted from the setpoint's
        /// default unit to the converter's unit, rounded to one decimal. The throttle setpoint
        /// scales the throttle by the entry as a percentage.
        /// </summary>
        Tuple<string, byte?> CalculateBacNetAndThrottle(SetpointVariables? option, string bacNetValue, byte? throttle)
        {
            string bacNetValueFull = bacNetValue;
            byte? throttleFull = throttle;

            if (option.HasSetpoint() && Setpoints != null)
            {
                SetPointEntry entry = Setpoints.FirstOrDefault(x => x.SetpointType == option);

                if (entry != null)
                {
                    // Non-throttle options leave the throttle untouched, so only one of the two
                    // outputs changes.
                    if (option.Value != SetpointVariables.NorrorexThrottle)
                    {
                        bacNetValueFull =
                                Math.Round(SensorReadingConverter.ConvertToSpecificUom(entry.Value,
                                                                                       option.Value.SetpointDefaultUOM(),
                                                                                       _sensorReadingConverter.GetUnitOfMeasureFromSetpointOption(option.Value),
                                                                                       option.Value.SetpointDefaultDataPointMetric()),
                                           1).ToString();
                    }

                    else if (option == SetpointVariables.NorrorexThrottle && throttle.HasValue)
                    {
                        const decimal max = 100m;
                        // The entry is a percentage of the throttle: throttle 80 with entry 50
                        // gives 80 / 100 × 50 = 40, and throttle 33 with entry 50 gives 16.5.
                        var writeVar = (decimal)throttle.Value / max * entry.Value;
                        // The cast drops the fraction, so 16.5 becomes 16; the result must fit in
                        // a byte, since decimal-to-byte conversion throws OverflowException
                        // otherwise.
                        throttleFull = (byte)writeVar;
                    }
                }
            }

            return Tuple.Create(bacNetValueFull, throttleFull);
        }

        /// <summary>
        /// For controllers with EC5 support the grow medium is inferred from the calibration
        /// coefficients of their EC5 and root-moisture sensors; other modules report their stored
        /// medium.
        /// </summary>
        static GrowMedium getIrrigationControllerGrowMedium(Module module, IEnumerable<Sensor> sensors)
        {
            if (module.ProductInventory.Product.ProductType.IsIrrigationControllerWithEc5())
            {
                var ec5Sensors = sensors.Where(s => s.ParticleSensor == ParticleSensor.Ec5Calibrated1 ||
                                                    s.ParticleSensor == ParticleSensor.Ec5Calibrated2 ||
                                                    s.ParticleSensor == ParticleSensor.Ec5Calibrated3 ||
                                                    s.ParticleSensor == ParticleSensor.Ec5Calibrated4 ||
                                                    s.ParticleSensor == ParticleSensor.Ec5Uncalibrated1 ||
                                                    s.ParticleSensor == ParticleSensor.RootMoisture).ToArray();

                // Exact float matches on all three coefficients for every such sensor. All is true
                // for an empty set, so a module with none of these sensors reports Perlite.
                if (ec5Sensors.All(s => s.CalibrationSlope2 == 0 && s.CalibrationSlope == 0.0013f && s.CalibrationIntercept == -0.696f))
                {
                    return GrowMedium.Perlite;
                }

                // Checked only after the Perlite match fails, with a second fixed set of
                // coefficients that every sensor must share.
                if (ec5Sensors.All(s => s.CalibrationSlope2 == 0.000000628f && s.CalibrationSlope == 0.000137f && s.CalibrationIntercept == -0.183f))
                {
                    return GrowMedium.RockWool;
                }

                // A mix of calibrations, or any other coefficients, falls through to this medium.
                return GrowMedium.CoconutCoirAndCoco50A;
            }

            return module.GrowMedium;
        }

        /// <summary>
        /// Secondary sort key for sensors sharing a SortId. Substrate sensors sort by the rest of
        /// their name after the prefix, so "Substrate Temp 3" yields "3", compared as a string.
        /// Other sensors use their Id zero-padded to ten digits, so Id 42 becomes "0000000042" and
        /// string order matches numeric order.
        /// </summary>
        static string getSensorSubSortValue(Sensor d)
        {
            switch (d.ParticleSensor)
            {
                case ParticleSensor.RootTemp:
                    return d.Name.Replace("Substrate Temp ", "");
                case ParticleSensor.RootMoisture:
                    return d.Name.Replace("Substrate Moisture ", "");
                case ParticleSensor.RootEc:
                    return d.Name.Replace("Substrate EC ", "");
                default:
                    return $"{d.Id:0000000000}";
            }
        }
    }
}
