/*
 * Builds the grouped rule list shown for the selected controller and rule group, with sections for
 * sensor triggers, timers, crop steering programs, schedules, manual tasks and sensor alerts.
 * Refresh reads the controller from the application service and has createRuleViews rebuild every
 * section from scratch. It then recomputes the visibility flags and reassigns AllRules only when
 * the section layout may have changed or the static ForceRefresh flag is set. Each real entry gets
 * a select command, which sets SelectedRuleView to open a details page and then clears it, and a
 * delete command, which calls the rules update service and forces a refresh. Crop steering
 * programs come from a cache that RefreshCropSteeringPrograms fills.
 */
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    public class RulesMenuViewModel : BaseViewModel
    {
        /// <summary>
        /// These texts are both the display names of the trailing "add" entries and the markers
        /// navigateToDetailsPage uses to recognise them, so editing one changes both the label and
        /// the navigation.
        /// </summary>
        private const string _addAlertViewName = "Add Alert";
        private const string _addAddSchedule = "Add Schedule";
        private const string _addSensorTrigger = "Add Sensor Trigger";
        private const string _addTimer = "Add Timer";
        private const string _addManualTask = "Add Manual Task";
        private const string _addCropSteeringProgramTask = "Add Crop Steering Program";
        private readonly IApplicationService _applicationService;
        private readonly IRulesUpdateService _rulesUpdateService;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly IPageFactory _pageFactory;
        private readonly IAlertHandler _alertHandler;
        private readonly IDateTimeFormatter _dateTimeFormatter;
        /// <summary>
        /// Fixed at construction; when true, createRuleViews builds no device-rule sections and
        /// DeviceRulesAreVisible stays false, leaving only alerts.
        /// </summary>
        private readonly bool _alertsOnly;
        /// <summary>
        /// Filled only by RefreshCropSteeringPrograms; while null, the crop steering section holds
        /// just its "add" entry.
        /// </summary>
        private List<CropSteeringProgramResponse> _cropSteeringPrograms;
        private bool _deviceRulesAreVisible;
        private RuleView _selectedRuleView;
        private bool _sensorAlertsAreVisible;
        private List<RuleViewCollection> _allRules;
        private bool _supportsCropSteering;

        /// <summary>
        /// Static, so it is shared by every instance: delete sets it, and the next Refresh on any
        /// instance clears it after reassigning AllRules.
        /// </summary>
        public static bool ForceRefresh;

        /// <summary>
        /// Compared by reference, and UpdateAllRulesCollection always passes a new list, so each
        /// call to it raises a change notification.
        /// </summary>
        public List<RuleViewCollection> AllRules
        {
            get => _allRules;
            set
            {
                if (_allRules != value)
                {
                    _allRules = value;
                    OnPropertyChanged(nameof(AllRules));
                }
            }
        }

        /// <summary>
        /// The six section properties are replaced by UpdateSubRuleViewCollections without a
        /// notification of their own; bound views see the new instances through AllRules.
        /// </summary>
        public RuleViewCollection SensorTriggers { get; private set; }

        public RuleViewCollection Timers { get; private set; }

        public RuleViewCollection Schedules { get; private set; }

        public RuleViewCollection ManualTasks { get; private set; }

        public RuleViewCollection Alerts { get; private set; }

        public RuleViewCollection CropSteeringPrograms { get; private set; }

        public bool DeviceRulesAreVisible
        {
            get => _deviceRulesAreVisible;
            set
            {
                if (_deviceRulesAreVisible != value)
                {
                    _deviceRulesAreVisible = value;
                    OnPropertyChanged(nameof(DeviceRulesAreVisible));
                }
            }
        }

        public bool SupportsCropSteering
        {
            get => _supportsCropSteering;
            set
            {
                if (_supportsCropSteering != value)
                {
                    _supportsCropSteering = value;
                    OnPropertyChanged(nameof(SupportsCropSteering));
                }
            }
        }

        /// <summary>
        /// Selecting a non-null view marks it selected and navigates; navigateToDetailsPage then
        /// sets this back to null, which re-enters the setter, clears IsSelected on the old view
        /// and notifies. The outer call then notifies again, so after a tap the property ends as
        /// null.
        /// </summary>
        public RuleView SelectedRuleView
        {
            get => _selectedRuleView;
            set
            {
                if (_selectedRuleView == value) return;

                var oldView = _selectedRuleView;
                _selectedRuleView = value;
                if (value != null)
                {
                    _selectedRuleView.IsSelected = true;
                    navigateToDetailsPage(value);
                }
                else if (oldView != null)
                    oldView.IsSelected = false;
                OnPropertyChanged(nameof(SelectedRuleView));
            }
        }

        public bool SensorAlertsAreVisible
        {
            get => _sensorAlertsAreVisible;
            set
            {
                if (_sensorAlertsAreVisible != value)
                {
                    _sensorAlertsAreVisible = value;
                    OnPropertyChanged(nameof(SensorAlertsAreVisible));
                }
            }
        }

        /// <summary>
        /// Read through on each access and never notified, so bindings see a change only when
        /// another notification makes them read it again.
        /// </summary>
        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        public RulesMenuViewModel(IApplicationService applicationService, IRulesUpdateService rulesUpdateService, ISensorReadingFormatter sensorReadingFormatter, IPageFactory pageFactory, IAlertHandler alertHandler, IDateTimeFormatter dateTimeFormatter, bool alertsOnly = false)
        {
            _applicationService = applicationService;
            _rulesUpdateService = rulesUpdateService;
            _sensorReadingFormatter = sensorReadingFormatter;
            _pageFactory = pageFactory;
            _alertHandler = alertHandler;
            _dateTimeFormatter = dateTimeFormatter;
            _alertsOnly = alertsOnly;

            // All visibility flags are still false here, so AllRules starts as an empty list until
            // Refresh runs.
            UpdateSubRuleViewCollections();
            UpdateAllRulesCollection();
        }

        private void UpdateSubRuleViewCollections()
        {
            SensorTriggers = new()
            {
                Name = "Sensor Triggers",
            };

            Timers = new()
            {
                Name = "Timers",
            };

            Schedules = new()
            {
                Name = "Schedules",
            };

            ManualTasks = new()
            {
                Name = "Manual Tasks",
            };

            Alerts = new()
            {
                Name = "Alerts",
            };

            CropSteeringPrograms = new()
            {
                Name = "Crop Steering",
            };
        }

        /// <summary>
        /// A null result from the cloud call leaves the cache null; Refresh then picks up any
        /// change in the program count and rebuilds AllRules.
        /// </summary>
        public async Task RefreshCropSteeringPrograms(Guid ruleGroupId)
        {
            IEnumerable<CropSteeringProgramResponse> programs = await App.CloudApiClient.GetCropSteeringPrograms(ruleGroupId);
            _cropSteeringPrograms = programs?.ToList();

            Refresh();
        }

        /// <summary>
        /// The section order is fixed as sensor triggers, timers, crop steering, schedules, manual
        /// tasks and alerts; DeviceRulesAreVisible gates four of them and the other two flags gate
        /// one each.
        /// </summary>
        private void UpdateAllRulesCollection()
        {
            List<RuleViewCollection> ruleCollections = new();
            if (DeviceRulesAreVisible)
            {
                ruleCollections.Add(SensorTriggers);
                ruleCollections.Add(Timers);
            }

            if (SupportsCropSteering)
                ruleCollections.Add(CropSteeringPrograms);

            if (DeviceRulesAreVisible)
            {
                ruleCollections.Add(Schedules);
                ruleCollections.Add(ManualTasks);
            }

            if (SensorAlertsAreVisible)
                ruleCollections.Add(Alerts);

            AllRules = ruleCollections;
        }

        public void Refresh()
        {
            var controller = _applicationService.SelectedController;
            // With no selected rule group, rules are matched against Guid.Empty.
            Guid ruleGroupId = _applicationService.SelectedRuleGroup?.Id ?? Guid.Empty;
            // Sensors from every module that has a sensor list are flattened into one array, which
            // feeds both the trigger descriptions and the alert entries.
            var sensorResponses = controller.Modules
                .Where(m => m.Sensors != null)
                .SelectMany(m => m.Sensors)
                .ToArray();

            // A device on a shared module counts as well, so device rules can appear for a
            // controller whose own modules have no devices.
            bool anyDeviceExists =
                controller.Modules.Where(m => m.Devices != null).SelectMany(m => m.Devices).Any() ||
                (controller.SharedModules?.Where(m => m.Devices != null).SelectMany(m => m.Devices)?.Any() ?? false);
            // The controller summary is matched by comparing its Id with the selected container's
            // Guid; with no match, every UIFeatures check below sees null.
            var selectedController = _applicationService.Controllers?.FirstOrDefault(c => controller != null && c.Id == controller.Guid);

            // True only when rules are explicitly hidden and alerts explicitly shown; missing
            // features give false. Since both values need ShowRules == false, showAlertsOnly
            // always equals anyAlertsExist.
            bool anyAlertsExist = selectedController?.UIFeatures?.ShowRules == false && selectedController?.UIFeatures?.ShowAlert == true;
            bool showAlertsOnly = selectedController?.UIFeatures?.ShowRules == false && anyAlertsExist;

            // Captured before createRuleViews, which swaps CropSteeringPrograms for a new
            // collection, so the old and new counts can be compared.
            int oldCropSteeringProgramsCount = CropSteeringPrograms.Count;
            // Sections are built before the flags are updated and whatever the flags are; the
            // flags decide only which sections UpdateAllRulesCollection includes.
            createRuleViews(controller, ruleGroupId, sensorResponses, anyDeviceExists, showAlertsOnly);

            var deviceRulesWereVisible = DeviceRulesAreVisible;
            var sensorAlertsAreVisible = SensorAlertsAreVisible;
            var showCropSteeringContainers = SupportsCropSteering;

            // "!= false" treats a missing controller or UIFeatures as showing rules. For example,
            // null UIFeatures with one device and _alertsOnly false gives true.
            DeviceRulesAreVisible = anyDeviceExists && !_alertsOnly && selectedController?.UIFeatures?.ShowRules != false;
            // Alerts need at least one sensor. With ShowRules false and ShowAlert false they are
            // hidden; with ShowRules false and ShowAlert true they are shown.
            SensorAlertsAreVisible = sensorResponses.Any() && (selectedController?.UIFeatures?.ShowRules != false || anyAlertsExist);
            SupportsCropSteering = selectedController?.SupportsCropSteering == true;

            // AllRules is reassigned only when a flag flipped, the crop steering count changed or
            // a refresh was forced; otherwise the existing list is kept.
            if (ForceRefresh || deviceRulesWereVisible != DeviceRulesAreVisible ||
                sensorAlertsAreVisible != SensorAlertsAreVisible ||
                showCropSteeringContainers != SupportsCropSteering ||
                oldCropSteeringProgramsCount != CropSteeringPrograms.Count)
            {
                ForceRefresh = false;
                UpdateAllRulesCollection();
            }
        }

        /// <summary>
        /// Every section is recreated empty and then filled. Real entries are filtered by rule
        /// group and sorted by name, and the "add" entry is appended last. Device-rule sections are
        /// skipped when either alerts-only mode is on or the controller's list is null.
        /// </summary>
        private void createRuleViews(Container controller, Guid ruleGroupId, SensorResponse[] sensorResponses, bool anyDeviceExists, bool showAlertsOnly)
        {
            var hasSensors = sensorResponses.Length != 0;

            UpdateSubRuleViewCollections();

            // Schedules, triggers and timers tied to a crop steering program are left out of their
            // own sections.
            if (!_alertsOnly && !showAlertsOnly && controller.Schedules != null)
            {
                foreach (RuleView view in controller.Schedules
                              .Where(s => (s.RuleGroupId == ruleGroupId) && 
                                                          !s.CropSteeringProgramId.HasValue)
                              .Select(getScheduleView).OrderBy(v => v.Name))
                    Schedules.Add(view);

                // The "add" entries are marked active and disabled, and this one appears only when
                // a device exists to schedule.
                if (anyDeviceExists)
                    Schedules.Add(new()
                    {
                        Name = _addAddSchedule,
                        IsActive = true,
                        IsDisabled = true,
                    });
            }

            if (!_alertsOnly && !showAlertsOnly && controller.SensorTriggers != null)
            {
                // ToDictionary throws ArgumentException if two modules report the same sensor
                // Guid.
                var sensorDictionary = sensorResponses.ToDictionary(s => s.Guid, s => s);

                foreach (RuleView view in controller.SensorTriggers
                              .Where(t => (t.RuleGroupId == ruleGroupId) && 
                                                          !t.CropSteeringProgramId.HasValue)
                              .Select(t => getSensorTriggerView(t, sensorDictionary)).OrderBy(v => v.Name))
                    SensorTriggers.Add(view);

                // A trigger needs both a sensor to watch and a device to drive, so its "add" entry
                // requires both.
                if (hasSensors && anyDeviceExists)
                    SensorTriggers.Add(new()
                    {
                        Name = _addSensorTrigger,
                        IsActive = true,
                        IsDisabled = true,
                    });
            }

            if (!_alertsOnly && !showAlertsOnly && controller.Timers != null)
            {
                foreach (RuleView view in controller.Timers
                              .Where(t => (t.RuleGroupId == ruleGroupId) && 
                                                          !t.CropSteeringProgramId.HasValue)
                              .Select(getTimerView).OrderBy(v => v.Name))
                    Timers.Add(view);

                if (anyDeviceExists)
                    Timers.Add(new()
                    {
                        Name = _addTimer,
                        IsActive = true,
                        IsDisabled = true,
                    });
            }

            if (!_alertsOnly && !showAlertsOnly && controller.ManualTasks != null)
            {
                // Unlike the other device rules, manual tasks are not filtered on a crop steering
                // program.
                foreach (RuleView view in controller.ManualTasks.Where(t => t.RuleGroupId == ruleGroupId).Select(getManualTaskView).OrderBy(v => v.Name))
                    ManualTasks.Add(view);

                if (anyDeviceExists)
                    ManualTasks.Add(new()
                    {
                        Name = _addManualTask,
                        IsActive = true,
                        IsDisabled = true,
                    });
            }

            if (!_alertsOnly && !showAlertsOnly)
            {
                if (_cropSteeringPrograms != null)
                {
                    foreach (RuleView view in _cropSteeringPrograms.Where(t => t.RuleGroupId == ruleGroupId).Select(getCropSteeringView).OrderBy(v => v.Name))
                        CropSteeringPrograms.Add(view);
                }

                // This "add" entry is appended even when the cache is null or the controller lacks
                // crop steering; the SupportsCropSteering flag alone decides visibility.
                CropSteeringPrograms.Add(new()
                {
                    Name = _addCropSteeringProgramTask,
                    IsActive = true,
                    IsDisabled = true,
                });
            }

            // Alerts are not gated by alerts-only mode; each alert is paired with the sensor that
            // owns it so its threshold can be formatted with that sensor's units.
            foreach (RuleView view in sensorResponses.Where(s => s.Alerts != null).SelectMany(d => d.Alerts.Where(a => a.RuleGroupId == ruleGroupId).Select(a => getAlertRuleView(a, d))).OrderBy(v => v.Name))
                Alerts.Add(view);

            // Added even when there are no sensors, though SensorAlertsAreVisible then hides the
            // section.
            Alerts.Add(new()
            {
                Name = _addAlertViewName,
                IsActive = true,
                IsDisabled = true,
            });

            OnPropertyChanged(nameof(AllRules));
        }

        /// <summary>
        /// The first non-null payload in a fixed order decides which delete runs, and only the crop
        /// steering delete omits the controller. On failure the error is shown and the spinner flag
        /// is reset. On success the flag stays set, because Refresh replaces this view with a new
        /// one.
        /// </summary>
        private async Task delete(RuleView ruleView)
        {
            ruleView.IsProcessing = true;

            try
            {
                if (ruleView.DeviceSchedule != null)
                    await _rulesUpdateService.DeleteDeviceSchedule(ruleView.DeviceSchedule, _applicationService.SelectedController);
                else if (ruleView.DeviceSensorTrigger != null)
                    await _rulesUpdateService.DeleteDeviceSensorTrigger(ruleView.DeviceSensorTrigger, _applicationService.SelectedController);
                else if (ruleView.DeviceTimer != null)
                    await _rulesUpdateService.DeleteDeviceTimer(ruleView.DeviceTimer, _applicationService.SelectedController);
                else if (ruleView.ManualTask != null)
                    await _rulesUpdateService.DeleteManualTask(ruleView.ManualTask, _applicationService.SelectedController);
                else if (ruleView.SensorAlert != null)
                    await _rulesUpdateService.DeleteSensorAlert(ruleView.SensorAlert, _applicationService.SelectedController);
                else if (ruleView.CropSteeringProgram != null)
                    await _rulesUpdateService.DeleteCropSteeringProgram(ruleView.CropSteeringProgram);
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);

                ruleView.IsProcessing = false;
                return;
            }

            // Forcing the refresh makes AllRules pick up the rebuilt sections even when no
            // visibility flag or count changed.
            ForceRefresh = true;
            Refresh();
        }

        /// <summary>
        /// Named after the sensor, so "Tank" gives "Tank Alert", and described by the threshold
        /// formatted with that sensor's particle flag, calibration unit and suffix.
        /// </summary>
        private RuleView getAlertRuleView(SensorAlertResponse sensorAlert, SensorResponse sensor)
        {
            var thresholdValue = _sensorReadingFormatter.GetFormattedThreshold(sensorAlert.ComparisonType, sensorAlert.Threshold, sensor.ParticleSensor, sensor.CalibrationUnitOfMeasure, sensor.ReadingSuffix);

            RuleView ruleView = new()
            {
                SensorAlert = sensorAlert,
                Name = sensor.Name + " Alert",
                Description = thresholdValue,
                IsActive = sensorAlert.IsActive,
            };

            // Both commands capture this ruleView: select routes through the SelectedRuleView
            // setter to navigate, and delete runs after the user confirms.
            ruleView.SelectCommand = new Command(() => SelectedRuleView = ruleView);
            ruleView.DeleteConfirmedCommand = new AsyncCommand(async () =>
            {
                await delete(ruleView);
            });

            return ruleView;
        }

        /// <summary>
        /// The colons are escaped as the custom format requires, so a 90-minute duration renders as
        /// 01:30:00.
        /// </summary>
        private RuleView getManualTaskView(ManualTaskResponse manualTask)
        {
            RuleView ruleView = new()
            {
                ManualTask = manualTask,
                Name = RuleNameService.GetRuleName(manualTask, _applicationService.SelectedController, false),
                Description = string.Format(@"{0:hh\:mm\:ss}", manualTask.Duration),
                IsActive = manualTask.IsActive,
            };

            ruleView.SelectCommand = new Command(() => SelectedRuleView = ruleView);
            ruleView.DeleteConfirmedCommand = new AsyncCommand(async () =>
            {
                await delete(ruleView);
            });

            return ruleView;
        }

        private RuleView getScheduleView(DeviceScheduleResponse schedule)
        {
            RuleView ruleView = new()
            {
                DeviceSchedule = schedule,
                Name = RuleNameService.GetRuleName(schedule, _applicationService.SelectedController, false),
                Description = _dateTimeFormatter.Format(schedule.StartTime),
                IsActive = schedule.IsActive,
            };

            ruleView.SelectCommand = new Command(() => SelectedRuleView = ruleView);
            ruleView.DeleteConfirmedCommand = new AsyncCommand(async () =>
            {
                await delete(ruleView);
            });

            return ruleView;
        }

        /// <summary>
        /// A trigger whose sensor is not in the dictionary gets an empty description; otherwise
        /// only the lower value of the setpoint pair is formatted.
        /// </summary>
        private RuleView getSensorTriggerView(DeviceSensorTriggerResponse sensorTrigger, IReadOnlyDictionary<Guid, SensorResponse> sensors)
        {
            var sensorDescription = "";
            var hasSensor = sensors.ContainsKey(sensorTrigger.SensorId);
            if (hasSensor)
            {
                var sensor = sensors[sensorTrigger.SensorId];
                var (lowerValue, _) = SetpointCalculator.CalculateValueFromSetpoint(sensorTrigger);
                sensorDescription = _sensorReadingFormatter.GetFormattedThreshold(sensorTrigger.ComparisonType, lowerValue, sensor.ParticleSensor, sensor.CalibrationUnitOfMeasure, sensor.ReadingSuffix);
            }

            RuleView ruleView = new()
            {
                DeviceSensorTrigger = sensorTrigger,
                Name = RuleNameService.GetRuleName(sensorTrigger, _applicationService.SelectedController, false),
                Description = sensorDescription,
                IsActive = sensorTrigger.IsActive,
            };

            ruleView.SelectCommand = new Command(() => SelectedRuleView = ruleView);
            ruleView.DeleteConfirmedCommand = new AsyncCommand(async () =>
            {
                await delete(ruleView);
            });

            return ruleView;
        }

        /// <summary>
        /// A 15-minute frequency renders as "Every 00:15:00".
        /// </summary>
        private RuleView getTimerView(DeviceTimerResponse timer)
        {
            RuleView ruleView = new()
            {
                DeviceTimer = timer,
                Name = RuleNameService.GetRuleName(timer, _applicationService.SelectedController, false),
                Description = string.Format(@"Every {0:hh\:mm\:ss}", timer.Frequency),
                IsActive = timer.IsActive,
            };

            ruleView.SelectCommand = new Command(() => SelectedRuleView = ruleView);
            ruleView.DeleteConfirmedCommand = new AsyncCommand(async () =>
            {
                await delete(ruleView);
            });

            return ruleView;
        }

        /// <summary>
        /// Programs carry no description; the name comes straight from the program.
        /// </summary>
        private RuleView getCropSteeringView(CropSteeringProgramResponse cropSteeringProgram)
        {
            RuleView ruleView = new()
            {
                CropSteeringProgram = cropSteeringProgram,
                Name = cropSteeringProgram.Name,
                Description = "",
                IsActive = cropSteeringProgram.IsActive,
            };

            ruleView.SelectCommand = new Command(() => SelectedRuleView = ruleView);
            ruleView.DeleteConfirmedCommand = new AsyncCommand(async () =>
            {
                await delete(ruleView);
            });

            return ruleView;
        }

        /// <summary>
        /// The branch is chosen by payload or by "add" entry name. "Add" entries pass null so the
        /// details page starts a new rule, and the alert branch passes SensorAlert, which is null
        /// for its "add" entry.
        /// </summary>
        private void navigateToDetailsPage(RuleView value)
        {
            if (value.DeviceSchedule != null || value.Name == _addAddSchedule)
            {
                _pageFactory.PushScheduleDetailsPage(
                    value.Name == _addAddSchedule ? null : value.DeviceSchedule);
            }
            else if (value.DeviceSensorTrigger != null || value.Name == _addSensorTrigger)
            {
                _pageFactory.PushSensorTriggerDetailsPage(
                    value.Name == _addSensorTrigger ? null : value.DeviceSensorTrigger);
            }
            else if (value.DeviceTimer != null || value.Name == _addTimer)
            {
                _pageFactory.PushTimerDetailsPage(
                    value.Name == _addTimer ? null : value.DeviceTimer);
            }
            else if (value.ManualTask != null || value.Name == _addManualTask)
            {
                _pageFactory.PushManualTaskDetailsPage(
                    value.Name == _addManualTask ? null : value.ManualTask);
            }
            else if (value.SensorAlert != null || value.Name == _addAlertViewName)
            {
                _pageFactory.PushAlertDetailsPage(value.SensorAlert);
            }
            else if (value.CropSteeringProgram != null || value.Name == _addCropSteeringProgramTask)
            {
                _pageFactory.PushCropSteeringDetailsPage(
                    value.Name == _addCropSteeringProgramTask ? null : value.CropSteeringProgram);
            }

            // Clearing the selection lets the same entry be tapped again, since the setter ignores
            // a value equal to the current one.
            SelectedRuleView = null;
        }
    }
}
