/*
 * Backs a page that creates or edits one device schedule: its days, start and end time and, for
 * lighting devices, fade-in and fade-out minutes. The constructor loads these from an existing
 * schedule response or uses defaults, and edits go through properties that also refresh the
 * Descriptions text. Saving either creates the schedule through the rules update service and adds
 * a matching response to the selected controller's list, or updates it on the server and copies
 * the same values into the listed response. Save and delete both then flag the rules menu for
 * refresh, pop the page and send a SchedulesUpdated message.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceSchedule = Elnorex.Models.Api.DeviceSchedule;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    internal class ScheduleDetailsViewModel : RuleDetailsViewModel
    {
        private readonly INavigation _navigation;
        private DeviceScheduleResponse _schedule;
        /// <summary>
        /// Active state as loaded, kept so save and delete can pass both the loaded and the current
        /// state to UpdateControllerIfNeeded.
        /// </summary>
        private readonly bool _startIsActive;

        private DayOfWeek _daysOfWeek;
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        /// <summary>
        /// Fades are held in whole minutes here, while the schedule models carry sixty times this
        /// value, so the value is converted on load and on every save.
        /// </summary>
        private int _throttleFadeInMinutes;
        private int _throttleFadeOutMinutes;
        private bool _throttleFadeIsVisible;

        /// <summary>
        /// A schedule tied to a crop steering program stays read-only even when the base view model
        /// would allow edits.
        /// </summary>
        public override bool IsReadOnly => base.IsReadOnly || _schedule?.CropSteeringProgramId != null;

        public DayOfWeek DaysOfWeek
        {
            get
            {
                return _daysOfWeek;
            }
            set
            {
                if (_daysOfWeek == value)
                {
                    return;
                }

                _daysOfWeek = value;
                OnPropertyChanged();
                // Descriptions is computed from the days and times, so bindings to it must be told
                // that it changed too.
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                if (_startTime == value)
                {
                    return;
                }

                _startTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if (_endTime == value)
                {
                    return;
                }

                _endTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public int ThrottleFadeInMinutes
        {
            get
            {
                return _throttleFadeInMinutes;
            }
            set
            {
                if (_throttleFadeInMinutes == value)
                {
                    return;
                }

                _throttleFadeInMinutes = value;
                OnPropertyChanged();
            }
        }

        public int ThrottleFadeOutMinutes
        {
            get
            {
                return _throttleFadeOutMinutes;
            }
            set
            {
                if (_throttleFadeOutMinutes == value)
                {
                    return;
                }

                _throttleFadeOutMinutes = value;
                OnPropertyChanged();
            }
        }

        public bool ThrottleFadeIsVisible
        {
            get
            {
                return _throttleFadeIsVisible;
            }
            set
            {
                if (_throttleFadeIsVisible == value)
                {
                    return;
                }

                _throttleFadeIsVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only selected entries that hold a device reach the evaluator; entries with a null Device
        /// are left out of the summary.
        /// </summary>
        public override IEnumerable<string> Descriptions => RulesEvaluator.GetScheduleDescription(
                SelectedDevices.Where(d => d.Device != null).Select(d => d.Device).ToArray(),
                DaysOfWeek,
                StartTime,
                EndTime);

        public override IEnumerable<string> OtherRuleDescriptions =>
            RulesEvaluator.GetScheduleOtherRulesDescription(SelectedDevice, SelectedRuleGroupId);

        /// <summary>
        /// Every dependency is optional; with a null schedule the page starts as a new schedule for
        /// every day with zero start, end and fade values, and the base gets a null setpoint
        /// option.
        /// </summary>
        public ScheduleDetailsViewModel(
            DeviceScheduleResponse schedule = null,
            IApplicationService applicationService = null,
            IRulesEvaluator rulesEvaluator = null,
            IRulesUpdateService rulesUpdateService = null,
            IAlertHandler alertHandler = null,
            INavigation navigation = null)
            : base(schedule?.SetpointOption, applicationService, rulesEvaluator, rulesUpdateService, alertHandler)
        {
            _schedule = schedule;
            _navigation = navigation;

            SaveCommand = new AsyncCommand(saveSchedule);

            DeleteConfirmedCommand = new AsyncCommand(deleteSchedule);

            InitializeSelectedDevices(schedule);

            // Fields are set directly rather than through the properties, so no change events fire
            // while the view model is still being built.
            _daysOfWeek = schedule?.DaysOfWeek ?? DayOfWeek.Everyday;
            if (schedule != null)
            {
                _startTime = schedule.StartTime;
                _endTime = schedule.EndTime;
                // Integer division drops the remainder: a stored fade of 150 loads as 2 minutes,
                // and a later save writes 120.
                _throttleFadeInMinutes = (schedule.ThrottleFadeIn ?? 0) / 60;
                _throttleFadeOutMinutes = (schedule.ThrottleFadeOut ?? 0) / 60;
                _isActive = schedule.IsActive;
                _startIsActive = schedule.IsActive;
                _displayName = schedule.DisplayName;
            }

            // Visibility is worked out now and again whenever the selected device list changes,
            // because it depends on which devices are selected.
            setThrottleFadeIsVisible(applicationService);

            SelectedDevices.CollectionChanged += (s, a) =>
            {
                setThrottleFadeIsVisible(applicationService);
            };
        }

        /// <summary>
        /// Builds a local response from the id the server returned and the current fields, so the
        /// selected controller's schedule list shows the new schedule without a reload; nothing is
        /// added when no controller is selected.
        /// </summary>
        private void addScheduleToCurrentContainer(Guid id)
        {
            var newSchedule = new DeviceScheduleResponse
            {
                Id = id,
                DaysOfWeek = _daysOfWeek,
                StartTime = _startTime,
                EndTime = _endTime,
                ThrottleFadeIn = _throttleFadeInMinutes * 60,
                ThrottleFadeOut = _throttleFadeOutMinutes * 60
            };

            SetRuleResponseFields(newSchedule);
            SelectedController?.Schedules.Add(newSchedule);
        }

        /// <summary>
        /// Modules that are not lighting controllers never count; on an RDWC module only analog
        /// lighting devices count, and on other lighting controllers any device does. A module with
        /// null Devices yields false through the == true comparison.
        /// </summary>
        private bool anySelectedDeviceBelongsToLightingController(ModuleResponse module)
        {
            if (!module.ProductType.IsLightingController())
            {
                return false;
            }

            return module.ProductType == ProductType.RDWC
                ? module.Devices?.Any(d => d.DeviceType.IsAnalogLighting() && SelectedDevices.Select(d1 => d1.Device).Contains(d)) == true
                : module.Devices?.Any(d => SelectedDevices.Select(d1 => d1.Device).Contains(d)) == true;
        }

        private bool anySelectedDeviceIsAnalogExpansionLight(Container controller)
        {
            return controller.AnalogExpansionLightDevices.Any(d => SelectedDevices.Select(d1 => d1.Device).Contains(d));
        }

        /// <summary>
        /// Sends the new schedule to the server and returns the id it assigns, which the caller
        /// then uses for the local copy.
        /// </summary>
        private async Task<Guid> createSchedule()
        {
            var scheduleToCreate = new DeviceSchedule
            {
                DaysOfWeek = _daysOfWeek,
                StartTime = _startTime,
                EndTime = _endTime,
                ThrottleFadeIn = _throttleFadeInMinutes * 60,
                ThrottleFadeOut = _throttleFadeOutMinutes * 60
            };

            SetRuleFields(scheduleToCreate);

            return await RulesUpdateService.CreateDeviceSchedule(scheduleToCreate);
        }

        private async Task deleteSchedule()
        {
            var confirm = await Confirm(DialogPrompts.ConfirmDelete);
            if (!confirm)
            {
                return;
            }

            IsProcessing = true;
            try
            {
                await RulesUpdateService.DeleteDeviceSchedule(_schedule, SelectedController);
                await UpdateControllerIfNeeded(_startIsActive, _startIsActive);
            }
            catch (Exception ex)
            {
                // On failure the alert is shown, IsProcessing is cleared, and the local list, the
                // menu flag and the page are left as they were.
                await DisplayAlert(ex);
                IsProcessing = false;
                return;
            }

            // Removing this response object from the controller's list keeps the local rules in
            // step with the server without a reload.
            SelectedController?.Schedules?.Remove(_schedule);
            RulesMenuViewModel.ForceRefresh = true;
            await popNavigation();
            MessagingCenter.Send(this, "SchedulesUpdated");
        }

        private async Task popNavigation()
        {
            await _navigation.PopAsync();
        }

        private async Task saveSchedule()
        {
            // A save needs at least one selected device or a dosing recipe; otherwise the user is
            // alerted and nothing is sent.
            if (!SelectedDevices.Any() && SelectedDosingRecipeId == null)
            {
                await DisplayNoDeviceSelectedAlert();
                return;
            }

            if (IsSaving)
            {
                return;
            }

            // After this block confirm means abort: with no warning it stays false, and with a
            // warning, accepting the dialog sets it to false while declining sets it to true,
            // which returns before saving.
            var confirm = RulesEvaluator.ShowScheduleWarning(SelectedDevice, SelectedRuleGroupId);
            if (confirm)
            {
                confirm = !await Confirm(DialogPrompts.ConfirmMultipleRules);
            }

            if (confirm)
            {
                return;
            }

            // IsSaving is set only after the dialogs and is cleared after both success and
            // failure, which blocks repeat saves while the server call runs.
            IsSaving = true;
            try
            {
                if (_schedule == null)
                {
                    var newScheduleId = await createSchedule();
                    addScheduleToCurrentContainer(newScheduleId);
                }
                else
                {
                    var scheduleToUpdate = new DeviceSchedule
                    {
                        DaysOfWeek = _daysOfWeek,
                        StartTime = _startTime,
                        EndTime = _endTime,
                        ThrottleFadeIn = _throttleFadeInMinutes * 60,
                        ThrottleFadeOut = _throttleFadeOutMinutes * 60
                    };

                    SetRuleFields(scheduleToUpdate);
                    await RulesUpdateService.UpdateDeviceSchedule(_schedule.Id, scheduleToUpdate);
                    // Points _schedule at the response with the same Id in the controller's list,
                    // when there is one, so the edits below change the object that list holds;
                    // otherwise the original response is edited.
                    _schedule = SelectedController?.Schedules?.FirstOrDefault(s => s.Id == _schedule.Id) ?? _schedule;
                    SetRuleResponseFields(_schedule);
                    _schedule.DaysOfWeek = _daysOfWeek;
                    _schedule.StartTime = _startTime;
                    _schedule.EndTime = _endTime;
                    _schedule.ThrottleFadeIn = _throttleFadeInMinutes * 60;
                    _schedule.ThrottleFadeOut = _throttleFadeOutMinutes * 60;
                }

                // Runs only after the create or update has succeeded; an exception at any step
                // here skips the remaining steps and shows an alert.
                await UpdateControllerIfNeeded(_startIsActive, _isActive);
                RulesMenuViewModel.ForceRefresh = true;
                await DisplayRuleSavedAlert();
                await popNavigation();
                MessagingCenter.Send(this, "SchedulesUpdated");
            }
            catch (Exception ex)
            {
                await DisplayAlert(ex);
            }

            IsSaving = false;
        }

        /// <summary>
        /// Fades show when any selected device is one of the controller's analog expansion lights
        /// or belongs to one of its lighting-controller modules. When they are hidden, both fade
        /// values are reset to zero, so a later save writes zero fades; with no selected controller
        /// nothing changes.
        /// </summary>
        private void setThrottleFadeIsVisible(IApplicationService applicationService)
        {
            var controller = applicationService?.SelectedController;

            if (controller == null)
            {
                return;
            }

            ThrottleFadeIsVisible = anySelectedDeviceIsAnalogExpansionLight(controller)
                || controller.Modules.Any(m => anySelectedDeviceBelongsToLightingController(m));

            if (ThrottleFadeIsVisible)
            {
                return;
            }

            ThrottleFadeInMinutes = 0;
            ThrottleFadeOutMinutes = 0;
        }
    }
}
