/*
 * Backs the screen for creating or editing a device timer rule. A timer has a time-of-day window
 * (a day/night preset or a custom start/end), a frequency, a duration and a sync time of day. The
 * constructor copies an existing DeviceTimerResponse into editable fields, or keeps the defaults
 * when there is no timer. Setters that affect the summary raise PropertyChanged for Descriptions.
 * Saving validates the input, then either creates the timer and appends a matching response to the
 * controller's Timers, or updates the server and changes the existing response in place. Both
 * saving and deleting then call UpdateControllerIfNeeded, set RulesMenuViewModel.ForceRefresh and
 * pop the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Rules;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceTimer = Elnorex.Models.Api.DeviceTimer;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    internal class TimerDetailsViewModel : RuleDetailsViewModel
    {
        /// <summary>
        /// Null when creating a new timer. When editing, the same object is changed in place after
        /// a successful update.
        /// </summary>
        private readonly DeviceTimerResponse _timer;
        /// <summary>
        /// Taken once at construction; a newly created timer is appended to this controller's
        /// Timers.
        /// </summary>
        private readonly Container _controller;
        private readonly INavigation _navigation;

        private int _selectedTimeOfDayIndex;
        private bool _timeOfDayIsEnabled = true;
        private TimeSpan? _frequency;
        private TimeSpan? _duration;
        private TimeSpan _startTimestampTime;

        /// <summary>
        /// Holds IsActive as loaded, so that save can pass both the loaded and the current active
        /// state to UpdateControllerIfNeeded.
        /// </summary>
        private readonly bool _startIsActive;
        private TimeSpan? _startTime;
        private TimeSpan? _endTime;

        /// <summary>
        /// Timers linked to a crop steering program (CropSteeringProgramId set) cannot be edited
        /// here.
        /// </summary>
        public override bool IsReadOnly => base.IsReadOnly || _timer?.CropSteeringProgramId != null;

        /// <summary>
        /// An index into this list is cast straight to DayNightOption elsewhere in the class, so
        /// the order of the descriptions must match the enum values.
        /// </summary>
        public IList<string> TimesOfDay => DayNightOptionExtensions.GetDescriptions(!IsLegacyController);

        public bool TimeOfDayIsEnabled
        {
            get => _timeOfDayIsEnabled;
            set
            {
                if (_timeOfDayIsEnabled == value)
                {
                    return;
                }
                _timeOfDayIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public int SelectedTimeOfDayIndex
        {
            get => _selectedTimeOfDayIndex;
            set
            {
                if (_selectedTimeOfDayIndex == value)
                {
                    return;
                }

                _selectedTimeOfDayIndex = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(StartEndTimesAreVisible));
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan? StartTime
        {
            get => _startTime;
            set
            {
                if(_startTime == value)
                {
                    return;
                }

                _startTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan? EndTime
        {
            get => _endTime;
            set
            {
                if(_endTime == value)
                {
                    return;
                }

                _endTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        /// <summary>
        /// The custom start/end fields are shown only when the selected index equals
        /// DayNightOption.Custom.
        /// </summary>
        public bool StartEndTimesAreVisible => SelectedTimeOfDayIndex == (int)DayNightOption.Custom;

        public TimeSpan? Frequency
        {
            get => _frequency;
            set
            {
                if (_frequency == value)
                {
                    return;
                }
                _frequency = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan? Duration
        {
            get => _duration;
            set
            {
                if (_duration == value)
                {
                    return;
                }
                _duration = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan StartTimestampTime
        {
            get => _startTimestampTime;
            set
            {
                if (_startTimestampTime == value)
                {
                    return;
                }
                _startTimestampTime = value;
                // Only this property is notified, because the sync time does not appear in
                // Descriptions.
                OnPropertyChanged(nameof(StartTimestampTime));
            }
        }

        /// <summary>
        /// Unset frequency and duration are passed as zero, and selected entries without a Device
        /// are left out of the description.
        /// </summary>
        public override IEnumerable<string> Descriptions => RulesEvaluator.GetTimerDescription(
            (DayNightOption)_selectedTimeOfDayIndex,
            _startTime,
            _endTime,
            SelectedDevices
                .Where(d => d.Device != null)
                .Select(d => d.Device)
                .ToArray(),
            _frequency ?? TimeSpan.Zero,
            _duration ?? TimeSpan.Zero);

        public override IEnumerable<string> OtherRuleDescriptions =>
            RulesEvaluator.GetTimerOtherRulesDescription(SelectedDevice, SelectedRuleGroupId);

        /// <summary>
        /// Returns yesterday's local date plus the chosen time of day, converted to UTC. For
        /// example, a 06:30 sync time gives 06:30 local time on the day before today, expressed in
        /// UTC.
        /// </summary>
        private DateTime StartTimestamp
        {
            get
            {
                var yesterday = DateTime.Today;
                yesterday = yesterday.AddDays(-1);
                yesterday = yesterday.Add(_startTimestampTime);
                return yesterday.ToUniversalTime();
            }
        }

        /// <summary>
        /// Every parameter defaults to null; only the setpoint option of the timer, if any, is
        /// passed on to the base class.
        /// </summary>
        public TimerDetailsViewModel(
            DeviceTimerResponse timer = null,
            IApplicationService applicationService = null,
            IRulesEvaluator rulesEvaluator = null,
            IRulesUpdateService rulesUpdateService = null,
            IAlertHandler alertHandler = null,
            INavigation navigation = null)
            : base(timer?.SetpointOption, applicationService, rulesEvaluator, rulesUpdateService, alertHandler)
        {
            _timer = timer;
            _controller = applicationService?.SelectedController;
            _navigation = navigation;

            SaveCommand = new AsyncCommand(saveTimer);

            DeleteConfirmedCommand = new AsyncCommand(deleteTimer);

            // Selected devices must be set up before updateTimeOfDay runs below, because that
            // method reads SelectedDevices.
            InitializeSelectedDevices(timer);

            if (timer != null)
            {
                // The option is found by its description text. If that text is missing from the
                // current list, IndexOf returns -1.
                _selectedTimeOfDayIndex = TimesOfDay.IndexOf(timer.DayNightOption.ToDescription());
                _startTime = timer.StartTime;
                _endTime = timer.EndTime;
                // A zero stored on the server is shown as unset (null); the save path turns null
                // back into zero.
                _frequency = timer.Frequency == TimeSpan.Zero ? (TimeSpan?)null : timer.Frequency;
                _duration = timer.Duration == TimeSpan.Zero ? (TimeSpan?)null : timer.Duration;
                // Prefers the stored SyncTime. If it is absent, falls back to the local time of
                // day of StartTimestamp.
                _startTimestampTime = timer.SyncTime ?? timer.StartTimestamp.ToLocalTime().TimeOfDay;
                _isActive = timer.IsActive;
                _startIsActive = timer.IsActive;
                _displayName = timer.DisplayName;
            }

            updateTimeOfDay();

            // Runs again whenever the selected devices change, so adding or removing a CO2 device
            // locks or unlocks the time-of-day picker.
            SelectedDevices.CollectionChanged += (s, a) =>
            {
                updateTimeOfDay();
            };
        }

        /// <summary>
        /// Builds a response that mirrors the created timer, so the local list shows it without
        /// reloading. If there is no controller, the add is skipped.
        /// </summary>
        private void addTimerToCurrentContainer(Guid id)
        {
            var timer = new DeviceTimerResponse
            {
                Id = id,
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex,
                StartTime = _startTime,
                EndTime = _endTime,
                StartTimestamp = StartTimestamp,
                SyncTime = StartTimestampTime,
                Frequency = _frequency ?? TimeSpan.Zero,
                Duration = _duration ?? TimeSpan.Zero
            };

            SetRuleResponseFields(timer);

            _controller?.Timers.Add(timer);
        }

        private async Task<Guid> createTimer()
        {
            var timer = new DeviceTimer
            {
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex,
                StartTime = _startTime,
                EndTime = _endTime,
                StartTimestamp = StartTimestamp,
                SyncTime = StartTimestampTime,
                Frequency = _frequency ?? TimeSpan.Zero,
                Duration = _duration ?? TimeSpan.Zero
            };

            SetRuleFields(timer);

            // The returned Id comes from the server and is used as the Id of the local response.
            return await RulesUpdateService.CreateDeviceTimer(timer);
        }

        private async Task deleteTimer()
        {
            // Returns before IsProcessing is set, so cancelling changes no state.
            if (!await Confirm(DialogPrompts.ConfirmDelete))
            {
                return;
            }
            
            IsProcessing = true;

            try
            {
                await RulesUpdateService.DeleteDeviceTimer(_timer, SelectedController);
                // Passes the loaded active state as both the old and the new state, since the
                // timer is going away.
                await UpdateControllerIfNeeded(_startIsActive, _startIsActive);
            }
            catch (Exception e)
            {
                await DisplayAlert(e);
                // Only the failure path resets IsProcessing; on success it stays set while the
                // page is popped.
                IsProcessing = false;

                return;
            }
            
            RulesMenuViewModel.ForceRefresh = true;
            
            await popNavigation();
        }

        private async Task popNavigation()
        {
            await _navigation.PopAsync();
        }

        private async Task saveTimer()
        {
            // until we allow users to select no device, we can assume a device will be here
            if (!SelectedDevices.Any() && SelectedDosingRecipeId == null)
            {
                await DisplayNoDeviceSelectedAlert();
                return;
            }
            
            // Prevents a second save from starting while one is still running; the device and
            // warning checks above still run before this guard.
            if (IsSaving)
            {
                return;
            }

            // Check if there are any other rules that are configured to control anything on this controller
            if (RulesEvaluator.ShowTimerWarning(SelectedDevice, SelectedRuleGroupId))
            {
                var confirm = await Confirm(DialogPrompts.ConfirmMultipleRules);
                if (!confirm)
                {
                    return;
                }
            }

            // A null frequency or duration counts as zero.
            var frequency = _frequency ?? TimeSpan.Zero;
            var duration = _duration ?? TimeSpan.Zero;

            // Duration must be strictly shorter than frequency. For example, a 10 min frequency
            // with a 10 min duration is rejected, and leaving both unset gives 0 >= 0, which is
            // also rejected, so a positive frequency is required.
            if (duration >= frequency)
            {
                await AlertHandler.DisplayAlert(DialogPrompts.CreateTimerDurationFrequencyCheck);
                return;
            }
            
            IsSaving = true;

            try
            {
                if (_timer == null)
                {
                    // The create call runs first; the local response is added only if the create
                    // returns an Id.
                    addTimerToCurrentContainer(await createTimer());
                }
                else
                {
                    var timer = new DeviceTimer
                    {
                        DayNightOption = (DayNightOption)_selectedTimeOfDayIndex,
                        StartTime = _startTime,
                        EndTime = _endTime,
                        StartTimestamp = StartTimestamp,
                        SyncTime = StartTimestampTime,
                        Frequency = frequency,
                        Duration = duration
                    };

                    SetRuleFields(timer);

                    await RulesUpdateService.UpdateDeviceTimer(_timer.Id, timer);
                
                    // The local response is updated only after the server update returns, so a
                    // failure leaves _timer showing the old values.
                    SetRuleResponseFields(_timer);
                    
                    _timer.DayNightOption = (DayNightOption)_selectedTimeOfDayIndex;
                    _timer.StartTime = _startTime;
                    _timer.EndTime = _endTime;
                    _timer.StartTimestamp = StartTimestamp;
                    _timer.SyncTime = StartTimestampTime;
                    _timer.Frequency = _frequency ?? TimeSpan.Zero;
                    _timer.Duration = _duration ?? TimeSpan.Zero;
                }

                // Compares the active state at load with the current one.
                await UpdateControllerIfNeeded(_startIsActive, _isActive);

                RulesMenuViewModel.ForceRefresh = true;
                
                await DisplayRuleSavedAlert();
                await popNavigation();
            }
            catch(Exception e) 
            {
                await DisplayAlert(e);
            }

            // Reached after both success and failure; on failure the page stays open with the
            // user's input.
            IsSaving = false;
        }

        private void updateTimeOfDay()
        {
            // With no devices available, the picker is left exactly as it is.
            if(!Devices.Any())
            {
                return;
            }

            // Any selected CO2 device forces the Day option and locks the picker. Removing the CO2
            // device unlocks the picker again, but the index stays at Day.
            if (SelectedDevices.Any(d => d.Device?.DeviceType.IsCo2() == true))
            {
                SelectedTimeOfDayIndex = (int)DayNightOption.Day;
                TimeOfDayIsEnabled = false;
            }
            else
            {
                TimeOfDayIsEnabled = true;
            }
        }
    }
}
