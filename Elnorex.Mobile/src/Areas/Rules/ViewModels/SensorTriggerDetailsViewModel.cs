/*
 * A view model for a page that creates or edits one sensor-trigger rule. The rule ties a sensor
 * reading on the selected controller to the selected devices. The constructor fills the backing
 * fields from an existing DeviceSensorTriggerResponse, or from defaults, without raising change
 * events. Each bound setter then raises PropertyChanged for the properties that depend on it, most
 * of all Descriptions, which rebuilds the summary text from the current fields. Changing the
 * sensor or the device selection asks the cloud API which optional features the controller
 * accepts, and hides those it does not. Saving turns the trigger value and reset threshold into a
 * setpoint and deadband, then creates or updates the rule through RulesUpdateService. It mirrors
 * the result locally and closes the page. A firmware error can start an update and set a bypass
 * flag for the next save.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Rules.Dependencies;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Device;
using Elnorex.Services.Rules;
using Elnorex.Services.WebServices;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceSensorTrigger = Elnorex.Models.Api.DeviceSensorTrigger;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    internal class SensorTriggerDetailsViewModel : RuleDetailsViewModel
    {
        /// <summary>
        /// The rule being edited, or null when a new rule is being created; save and delete branch
        /// on this.
        /// </summary>
        private readonly DeviceSensorTriggerResponse _sensorTrigger;
        /// <summary>
        /// Controller captured at construction, used only to add a newly created trigger to its
        /// SensorTriggers list.
        /// </summary>
        private readonly Container _controller;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly ISensorReadingConverter _sensorReadingConverter;
        private readonly INavigation _navigation;
        private int _selectedSensorIndex;
        private int _selectedTimeOfDayIndex;
        private bool _timeOfDayIsEnabled;
        private string _selectedComparisonType;
        private decimal _value;
        private decimal _resetThreshold;
        /// <summary>
        /// Offset carried over unchanged from the edited rule (zero for a new one) and passed back
        /// into every setpoint calculation and request.
        /// </summary>
        private readonly decimal _setpointOffset;
        private IList<string> _floatLevels;
        private string _selectedTriggerFloatLevel;
        private string _selectedResetFloatLevel;
        private bool _isOverride;
        private TimeSpan? _minimumDuration;
        private TimeSpan? _minRunDuration;
        private TimeSpan? _maxRunDuration;
        private bool _maxRunForceOff;
        private TimeSpan? _startTime;
        private TimeSpan? _endTime;
        private bool _isProportionalControl;
        private byte _propControlStartingThrottle;
        private TimeSpan? _propControlRefreshRate;
        private bool _isProportionalControlIsVisible;
        private bool _isAdaptiveLightDimming;
        private bool _isAdaptiveLightDimmingIsVisible;
        private bool _advancedOptionsAreVisible;
        private bool _minRunDurationIsVisible;
        private bool _maxRunForceOffIsVisible;
        /// <summary>
        /// Active state as loaded, compared with the current _isActive when the controller is
        /// updated after save.
        /// </summary>
        private readonly bool _startIsActive;
        /// <summary>
        /// Set only after a firmware update was started successfully; from then on create and
        /// update requests ask the service to skip the firmware check.
        /// </summary>
        private bool _bypassFirmwareCheck;

        /// <summary>
        /// A trigger attached to a crop steering program is also read-only, whatever the base class
        /// decides.
        /// </summary>
        public override bool IsReadOnly => base.IsReadOnly
                                           || _sensorTrigger?.CropSteeringProgramId != null;

        public IList<SensorResponse> Sensors
        {
            get
            {
                // Sensors are flattened in module order, skipping modules with no sensor list and
                // sensors not eligible for rules. The query runs again on every access, and
                // _selectedSensorIndex is an index into this order, so any change to the ordering
                // moves the selection.
                return SelectedController == null
                    ? new List<SensorResponse>()
                    : SelectedController.Modules
                        .AsQueryable()
                        .Where(m => m.Sensors != null)
                        .SelectMany(m => m.Sensors.Where(s => s.IsEligibleForRules))
                        .ToArray();
            }
        }

        /// <summary>
        /// The selected index is cast straight to DayNightOption elsewhere, so the order of these
        /// descriptions has to match the enum.
        /// </summary>
        public IList<string> TimesOfDay => DayNightOptionExtensions.GetDescriptions(!IsLegacyController);

        public IList<string> FloatLevels
        {
            get => _floatLevels;
            set
            {
                _floatLevels = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Index -1 means no sensor, either because the list was empty or because the edited rule's
        /// sensor was not found; both give null here.
        /// </summary>
        public SensorResponse SelectedSensor =>
            _selectedSensorIndex == -1 || _selectedSensorIndex >= Sensors.Count
                ? null
                : Sensors[_selectedSensorIndex];

        /// <summary>
        /// Falls back to ParticleSensor.None, so binary checks such as IsBinary() can run with no
        /// sensor selected.
        /// </summary>
        public ParticleSensor SelectedParticleSensor => SelectedSensor?.ParticleSensor ?? ParticleSensor.None;
        public UnitOfMeasure? SelectedUnitOfMeasure => SelectedSensor?.CalibrationUnitOfMeasure;
        public DataPointMetric? SelectedDataPointMetric => SelectedSensor?.CalibrationDataPointMetric;
        public string Suffix => SelectedSensor?.ReadingSuffix;

        public int SelectedSensorIndex
        {
            get => _selectedSensorIndex;
            set
            {
                // The order below matters. refreshBinaryValues may first change a default zero
                // value to 1, refreshBinaryFields then derives the float level names from that
                // value, and only then are the supported options fetched.
                if (_selectedSensorIndex == value)
                    return;
                _selectedSensorIndex = value;
                refreshBinaryValues();
                refreshBinaryFields();
                // Fire-and-forget: the options request finishes after this setter returns and
                // updates visibility later.
                refreshSensorTriggerOptions();
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedParticleSensor));
                OnPropertyChanged(nameof(SelectedUnitOfMeasure));
                OnPropertyChanged(nameof(SelectedDataPointMetric));
                OnPropertyChanged(nameof(SensorIsSolutionFloat));
                OnPropertyChanged(nameof(FloatLevels));
                OnPropertyChanged(nameof(ResetThresholdIsVisible));
                OnPropertyChanged(nameof(ResetFloatLevelIsVisible));
                OnPropertyChanged(nameof(Suffix));
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public int SelectedTimeOfDayIndex
        {
            get => _selectedTimeOfDayIndex;
            set
            {
                if (_selectedTimeOfDayIndex == value)
                    return;
                _selectedTimeOfDayIndex = value;
                // Start and end times only apply to the Custom option, so leaving Custom clears
                // them and they are not saved with a fixed period.
                if (!StartEndTimesAreVisible)
                {
                    StartTime = null;
                    EndTime = null;
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
                OnPropertyChanged(nameof(StartEndTimesAreVisible));
            }
        }

        public bool TimeOfDayIsEnabled
        {
            get => _timeOfDayIsEnabled;
            set
            {
                if (_timeOfDayIsEnabled == value)
                    return;
                _timeOfDayIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool IsOverride
        {
            get => _isOverride;
            set
            {
                if (_isOverride == value) return;

                _isOverride = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }
        
        public string SelectedComparisonType
        {
            get => _selectedComparisonType;
            set
            {
                if (_selectedComparisonType == value)
                    return;
                _selectedComparisonType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public decimal Value
        {
            get => _value;
            set
            {
                if (_value == value) return;

                _value = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        /// <summary>
        /// For binary and solution-float sensors the user picks a named level instead of a number;
        /// this setter turns that name back into a comparison and a value.
        /// </summary>
        public string SelectedTriggerFloatLevel
        {
            get => _selectedTriggerFloatLevel;
            set
            {
                if (_selectedTriggerFloatLevel == value)
                    return;

                _selectedTriggerFloatLevel = value;
                // Writes the comparison and value fields directly through out parameters, which
                // skips their setters; that is why their change notifications are raised by hand
                // below.
                BinaryReadingConverter.GetThreshold(value, out _selectedComparisonType, out _value);

                // Keeps the reset level in step with the trigger level. For example, if the chosen
                // level gives a value of 1 while the reset threshold is 0, the reset threshold
                // becomes 1 and its level name is looked up again.
                if (_resetThreshold != _value)
                {
                    _resetThreshold = _value;
                    _selectedResetFloatLevel =
                        BinaryReadingConverter.GetName(_resetThreshold, getSelectedBinaryUnitOfMeasure());
                    OnPropertyChanged(nameof(ResetThreshold));
                    OnPropertyChanged(nameof(SelectedResetFloatLevel));

                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedComparisonType));
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public decimal ResetThreshold
        {
            get => _resetThreshold;
            set
            {
                if (_resetThreshold == value) return;

                _resetThreshold = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        /// <summary>
        /// Hidden for float sensors, which use the reset float level picker, and for adaptive light
        /// dimming, whose reset threshold is replaced by the trigger value on save.
        /// </summary>
        public bool ResetThresholdIsVisible => !SensorIsSolutionFloat && !_isAdaptiveLightDimming;

        public TimeSpan? MinimumDuration
        {
            get => _minimumDuration;
            set
            {
                if (_minimumDuration == value)
                    return;

                // A zero duration is stored as null, so the rule is sent with no duration instead
                // of 00:00.
                _minimumDuration = value == TimeSpan.Zero
                    ? (TimeSpan?) null
                    : value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan? MinRunDuration
        {
            get => _minRunDuration;
            set
            {
                if (_minRunDuration == value)
                    return;

                // Same zero-to-null rule as MinimumDuration.
                _minRunDuration = value == TimeSpan.Zero
                    ? (TimeSpan?) null
                    : value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan? MaxRunDuration
        {
            get => _maxRunDuration;
            set
            {
                if (_maxRunDuration == value)
                    return;

                // Same zero-to-null rule. Clearing this also makes getCalculatedFields send
                // MaxRunForceOff as null.
                _maxRunDuration = value == TimeSpan.Zero
                    ? (TimeSpan?) null
                    : value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        /// <summary>
        /// Only meaningful together with MaxRunDuration; getCalculatedFields drops it when no
        /// maximum run duration is set.
        /// </summary>
        public bool MaxRunForceOff
        {
            get => _maxRunForceOff;
            set
            {
                if (_maxRunForceOff == value) return;

                _maxRunForceOff = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public TimeSpan? StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value)
                    return;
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
                if (_endTime == value)
                    return;
                _endTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public bool IsProportionalControl
        {
            get => _isProportionalControl;
            set
            {
                if (_isProportionalControl == value) return;

                _isProportionalControl = value;
                OnPropertyChanged();
            }
        }

        public byte PropControlStartingThrottle
        {
            get => _propControlStartingThrottle;
            set
            {
                if (_propControlStartingThrottle == value) return;

                _propControlStartingThrottle = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan? PropControlRefreshRate
        {
            get => _propControlRefreshRate;
            set
            {
                if (_propControlRefreshRate == value) return;

                _propControlRefreshRate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set from the server's options response; refreshIsProportionalControlIsVisible also
        /// clears IsProportionalControl when this becomes false.
        /// </summary>
        public bool IsProportionalControlIsVisible
        {
            get => _isProportionalControlIsVisible;
            set
            {
                if (_isProportionalControlIsVisible == value) return;

                _isProportionalControlIsVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsAdaptiveLightDimming
        {
            get => _isAdaptiveLightDimming;
            set
            {
                if (value == _isAdaptiveLightDimming) return;

                _isAdaptiveLightDimming = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Descriptions));
                // Toggling dimming changes whether the numeric reset threshold is shown.
                OnPropertyChanged(nameof(ResetThresholdIsVisible));
            }
        }

        /// <summary>
        /// Driven by the options response. When it turns false while dimming is on, dimming is
        /// switched off too.
        /// </summary>
        public bool IsAdaptiveLightDimmingIsVisible
        {
            get => _isAdaptiveLightDimmingIsVisible;
            set
            {
                if (value == _isAdaptiveLightDimmingIsVisible) return;

                _isAdaptiveLightDimmingIsVisible = value;
                OnPropertyChanged();
            }
        }

        public bool StartEndTimesAreVisible => SelectedTimeOfDayIndex == (int) DayNightOption.Custom;

        public string SelectedResetFloatLevel
        {
            get => _selectedResetFloatLevel;
            set
            {
                if (_selectedResetFloatLevel == value)
                    return;

                _selectedResetFloatLevel = value;
                // Converts the chosen reset level name into its numeric threshold, skipping the
                // ResetThreshold setter, so that notification is raised here.
                _resetThreshold = BinaryReadingConverter.GetValue(value);
                OnPropertyChanged();
                OnPropertyChanged(nameof(ResetThreshold));
                OnPropertyChanged(nameof(Descriptions));
            }
        }

        public override IEnumerable<string> Descriptions => getSensorTriggerDescription();

        public override IEnumerable<string> OtherRuleDescriptions =>
            RulesEvaluator.GetSensorTriggerOtherRulesDescription(SelectedDevice, SelectedRuleGroupId);

        /// <summary>
        /// True for any binary particle sensor or any sensor calibrated as a solution float; this
        /// decides between named levels and a numeric value.
        /// </summary>
        public bool SensorIsSolutionFloat => SelectedParticleSensor.IsBinary()
                                             || SelectedDataPointMetric == DataPointMetric.SolutionFloat;

        public bool ResetFloatLevelIsVisible => SensorIsSolutionFloat;

        public bool AdvancedOptionsAreVisible
        {
            get => _advancedOptionsAreVisible;
            set
            {
                if (_advancedOptionsAreVisible == value) return;

                _advancedOptionsAreVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(MinRunDurationIsVisible));
                OnPropertyChanged(nameof(MaxRunForceOffIsVisible));
            }
        }

        public bool MinRunDurationIsVisible
        {
            // The advanced run-duration options are never shown for legacy controllers, even when
            // advanced options are open.
            get => AdvancedOptionsAreVisible && !IsLegacyController;
            set
            {
                if (_minRunDurationIsVisible == value) return;

                _minRunDurationIsVisible = value;
                OnPropertyChanged();
            }
        }

        public bool MaxRunForceOffIsVisible
        {
            get => AdvancedOptionsAreVisible && !IsLegacyController;
            set
            {
                if (_maxRunForceOffIsVisible == value) return;

                _maxRunForceOffIsVisible = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShowAdvancedOptionsCommand { get; }
        public ICommand HideAdvancedOptionsCommand { get; }

        /// <summary>
        /// Every argument is optional and read through null-conditionals, so the view model can be
        /// built with nothing supplied; the setpoint option of the edited rule, if any, goes to the
        /// base class.
        /// </summary>
        public SensorTriggerDetailsViewModel(
            DeviceSensorTriggerResponse sensorTrigger = null,
            IAppServices appServices = null,
            IRulesEvaluator rulesEvaluator = null,
            IAlertHandler alertHandler = null,
            INavigation navigation = null)
            : base(sensorTrigger?.SetpointOption, appServices?.ApplicationService, rulesEvaluator, appServices?.RulesUpdateService, alertHandler)
        {
            _sensorTrigger = sensorTrigger;
            _controller = appServices?.ApplicationService?.SelectedController;
            _cloudApiClient = appServices?.CloudApiClient;
            _sensorReadingConverter = appServices?.SensorReadingConverter;
            _navigation = navigation;

            SaveCommand = new AsyncCommand(saveSensorTrigger);

            DeleteConfirmedCommand = new AsyncCommand(deleteSensorTrigger);

            ShowAdvancedOptionsCommand = new Command(() => AdvancedOptionsAreVisible = true);
            HideAdvancedOptionsCommand = new Command(() => AdvancedOptionsAreVisible = false);

            // Selected devices are set up first because updateTimeOfDay and the CollectionChanged
            // subscription below depend on them.
            InitializeSelectedDevices(sensorTrigger);

            // A new rule defaults to the first eligible sensor and a Below comparison.
            _selectedSensorIndex = Sensors.Any() ? 0 : -1;
            _selectedComparisonType = "Below";
            if (sensorTrigger != null)
            {
                // FindIndex gives -1 if the rule's sensor is no longer eligible or present, which
                // leaves no sensor selected.
                _selectedSensorIndex = Sensors.ToList().FindIndex(s => s.Guid == sensorTrigger.SensorId);
                _selectedTimeOfDayIndex = (int)sensorTrigger.DayNightOption;
                _selectedComparisonType = sensorTrigger.ComparisonType == ComparisonType.Above ? "Above" : "Below";
                (_value, _resetThreshold) = SetpointCalculator.CalculateValueFromSetpoint(sensorTrigger);
                _setpointOffset = sensorTrigger.SetpointOffset;
                _minimumDuration = sensorTrigger.MinimumDuration;
                _minRunDuration = sensorTrigger.MinRunDuration;
                _maxRunDuration = sensorTrigger.MaxRunDuration;
                _maxRunForceOff = sensorTrigger.MaxRunForceOff ?? false;
                _startTime = sensorTrigger.StartTime;
                _endTime = sensorTrigger.EndTime;
                _isOverride = sensorTrigger.IsOverride;
                _isProportionalControl = sensorTrigger.IsProportionalControl;
                _propControlStartingThrottle = sensorTrigger.PropControlStartingThrottle ?? 0;
                _propControlRefreshRate = sensorTrigger.PropControlRefreshRate;
                _isAdaptiveLightDimming = sensorTrigger.IsAdaptiveLightDimming;
                // Opens the advanced section up front when the loaded rule already uses a minimum
                // or maximum run duration.
                _advancedOptionsAreVisible = _minRunDuration != null || _maxRunDuration != null;
                _isActive = sensorTrigger.IsActive;
                _startIsActive = sensorTrigger.IsActive;
                _displayName = sensorTrigger.DisplayName;
            }

            // These run after the fields are loaded, so float level names and option visibility
            // reflect the loaded rule. Unlike the assignments above, they go through setters and
            // raise notifications.
            refreshBinaryFields();
            refreshSensorTriggerOptions();
            updateTimeOfDay();

            // Subscribed last, so the device selection made during setup does not trigger a second
            // refresh.
            SelectedDevices.CollectionChanged += selectedDevicesOn_CollectionChanged;
        }

        /// <summary>
        /// Builds the local copy of a newly created rule, using the id returned by the server, and
        /// adds it to the captured controller's trigger list so menus can show it without
        /// reloading; nothing is added when no controller was captured.
        /// </summary>
        private void addSensorTriggerToCurrentContainer(Guid id, decimal setpoint, decimal deadband,
            bool? maxRunForceOff)
        {
            var sensorTrigger = new DeviceSensorTriggerResponse
            {
                Id = id,
                SensorId = Sensors[_selectedSensorIndex].Guid,
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex,
                ComparisonType = RuleDescriptionFormatter.GetComparisonTypeFromDescription(_selectedComparisonType),
                SetpointValue = setpoint,
                Deadband = deadband,
                SetpointOffset = _setpointOffset,
                MinimumDuration = _minimumDuration,
                MinRunDuration = _minRunDuration,
                MaxRunDuration = _maxRunDuration,
                MaxRunForceOff = maxRunForceOff,
                StartTime = _startTime,
                EndTime = _endTime,
                IsOverride = _isOverride,
                IsProportionalControl = _isProportionalControl,
                PropControlStartingThrottle = _propControlStartingThrottle, PropControlRefreshRate = _propControlRefreshRate,
                IsAdaptiveLightDimming = _isAdaptiveLightDimming
            };
            SetRuleResponseFields(sensorTrigger);

            _controller?.SensorTriggers.Add(sensorTrigger);
        }

        /// <summary>
        /// Sends the create request with the current bypass flag and returns the id assigned to the
        /// new rule.
        /// </summary>
        private async Task<Guid> createSensorTrigger(decimal setpoint, decimal deadband, bool? maxRunForceOff)
        {
            var sensorTrigger = getSensorTriggerRequest(setpoint, deadband, maxRunForceOff);

            SetRuleFields(sensorTrigger);

            return await RulesUpdateService.CreateDeviceSensorTrigger(sensorTrigger, _bypassFirmwareCheck);
        }

        private async Task deleteSensorTrigger()
        {
            // Nothing changes unless the user confirms.
            if (!await Confirm(Elnorex.Mobile.Resources.DialogPrompts.ConfirmDelete))
                return;

            IsProcessing = true;
            try
            {
                await RulesUpdateService.DeleteDeviceSensorTrigger(_sensorTrigger, SelectedController);
                // Passes the loaded active state as both the old and new value.
                await UpdateControllerIfNeeded(_startIsActive, _startIsActive);
            }
            catch (Exception ex)
            {
                // On failure the page stays open and the processing flag is cleared so the user
                // can try again.
                await DisplayAlert(ex);
                IsProcessing = false;
                return;
            }

            // Marks the rules menu to reload when it is shown again.
            RulesMenuViewModel.ForceRefresh = true;

            await popNavigation();
        }

        /// <summary>
        /// Derives the values sent to the server. For example, with adaptive light dimming on, a
        /// value of 500 and a reset threshold of 400, the calculator gets 500 for both.
        /// MaxRunForceOff is null whenever no maximum run duration is set.
        /// </summary>
        private void getCalculatedFields(out bool? maxRunForceOff, out decimal setpoint, out decimal deadband)
        {
            decimal resetThreshold = _resetThreshold;
            maxRunForceOff = _maxRunDuration == null ? (bool?) null : _maxRunForceOff;
            if (_isAdaptiveLightDimming)
            {
                resetThreshold = _value;
            }
            (setpoint, deadband) = SetpointCalculator.CalculateSetpointValues(_value, resetThreshold, _setpointOffset);
        }

        private UnitOfMeasure getSelectedBinaryUnitOfMeasure() =>
            SensorReadingConverter.GetBinaryUnitOfMeasureForParticleSensor(SelectedParticleSensor);

        /// <summary>
        /// Builds a snapshot of the current, unsaved fields for RulesEvaluator to describe; an
        /// empty list is returned while no sensor is selected.
        /// </summary>
        private IEnumerable<string> getSensorTriggerDescription()
        {
            var sensorTrigger = new Elnorex.Services.Rules.SensorTrigger
            {
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex,
                StartTime = _startTime,
                EndTime = _endTime,
                Sensor = _selectedSensorIndex == -1 || _selectedSensorIndex >= Sensors.Count
                    ? null
                    : Sensors[_selectedSensorIndex],
                Devices = SelectedDevices
                    .Where(d => d.Device != null)
                    .Select(d => d.Device)
                    .ToArray(),
                MinimumDuration = _minimumDuration,
                MinRunDuration = _minRunDuration,
                MaxRunDuration = _maxRunDuration,
                MaxRunForceOff = _maxRunForceOff,
                ComparisonName = _selectedComparisonType,
                Value = _value,
                ResetThreshold = _resetThreshold,
                IsAdaptiveLightDimming = _isAdaptiveLightDimming,
                IsOverride = _isOverride
            };

            if (sensorTrigger.Sensor == null)
                return new string[0];

            return RulesEvaluator.GetSensorTriggerDescription(sensorTrigger);
        }

        /// <summary>
        /// Firmware feature flags default to false when no controller is selected; the user's unit
        /// preferences go along with the request.
        /// </summary>
        private async Task<SensorTriggerOptions> getSensorTriggerOptions(decimal setpoint, decimal deadband,
            bool? maxRunForceOff)
        {
            var controllerSupportsMultiTimerReservoirFill = SelectedController?.FirmwareOptions.MotorControlPositioning ?? false;
            var controllerSupportsAdaptiveLightDimming = SelectedController?.FirmwareOptions.AdaptiveLightDimming ?? false;

            var sensorTrigger = getSensorTriggerRequest(setpoint, deadband, maxRunForceOff);

            return await _cloudApiClient.GetSensorTriggerOptions(sensorTrigger, controllerSupportsMultiTimerReservoirFill, controllerSupportsAdaptiveLightDimming,
                _sensorReadingConverter.TemperatureUnitOfMeasure,
                _sensorReadingConverter.TdsUnitOfMeasure, _sensorReadingConverter.LightLevelUnitOfMeasure,
                _sensorReadingConverter.VpdUnitOfMeasure);
        }

        /// <summary>
        /// Works out the setpoint fields the same way saving does, so the server judges the options
        /// for exactly what would be saved.
        /// </summary>
        private async Task<SensorTriggerOptions> getSensorTriggerOptions()
        {
            getCalculatedFields(out bool? maxRunForceOff, out decimal setpoint, out decimal deadband);

            return await getSensorTriggerOptions(setpoint, deadband, maxRunForceOff);
        }

        /// <summary>
        /// Builds the API request from the current fields plus the values computed by
        /// getCalculatedFields. The sensor id is read from SelectedSensor, so a sensor must be
        /// selected first.
        /// </summary>
        private DeviceSensorTrigger getSensorTriggerRequest(decimal setpoint, decimal deadband,
            bool? maxRunForceOff)
        {
            var sensorTrigger = new DeviceSensorTrigger
            {
                SensorId = SelectedSensor.Guid,
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex,
                ComparisonType = RuleDescriptionFormatter.GetComparisonTypeFromDescription(SelectedComparisonType),
                SetpointValue = setpoint,
                Deadband = deadband,
                SetpointOffset = _setpointOffset,
                MinimumDuration = _minimumDuration,
                MinRunDuration = _minRunDuration,
                MaxRunDuration = _maxRunDuration,
                MaxRunForceOff = maxRunForceOff,
                StartTime = _startTime,
                EndTime = _endTime,
                IsOverride = _isOverride,
                IsProportionalControl = _isProportionalControl,
                PropControlStartingThrottle = _propControlStartingThrottle, PropControlRefreshRate = _propControlRefreshRate,
                IsAdaptiveLightDimming = _isAdaptiveLightDimming
            };
            SetRuleFields(sensorTrigger);

            return sensorTrigger;
        }

        private async Task popNavigation()
        {
            await _navigation.PopAsync();
        }

        /// <summary>
        /// Read as: stop if there is no controller, or if the sensor is neither binary nor a
        /// solution float. The &amp;&amp; binds tighter than ||.
        /// </summary>
        private void refreshBinaryFields()
        {
            if (SelectedController == null
                || !SelectedParticleSensor.IsBinary()
                && SelectedDataPointMetric != DataPointMetric.SolutionFloat)
                return;

            // Goes through the SelectedTriggerFloatLevel setter, which maps the name back to a
            // comparison and value and may also bring the reset threshold into line.
            SelectedTriggerFloatLevel = BinaryReadingConverter.GetName(_selectedComparisonType, _value,
                SelectedParticleSensor);
            SelectedResetFloatLevel = BinaryReadingConverter.GetName(_resetThreshold, getSelectedBinaryUnitOfMeasure());
            FloatLevels = BinaryReadingConverter.GetValues(SelectedParticleSensor);
        }

        /// <summary>
        /// For binary sensors, the pair Below with 0, which is also the new-rule default, is turned
        /// into a value of 1 with a reset threshold of 1 before the float level names are derived.
        /// </summary>
        private void refreshBinaryValues()
        {
            if (SelectedController == null
                || !SelectedParticleSensor.IsBinary()
                && SelectedDataPointMetric != DataPointMetric.SolutionFloat)
                return;

            if (_selectedComparisonType != "Below" || _value != 0)
                return;

            _value = 1;
            ResetThreshold = 1;
        }

        /// <summary>
        /// Shows the dimming option only when the server allows it, and switches dimming off if it
        /// was on but is no longer allowed.
        /// </summary>
        private void refreshIsAdaptiveLightDimmingIsVisible(SensorTriggerOptions sensorTriggerOptions)
        {
            IsAdaptiveLightDimmingIsVisible = sensorTriggerOptions.AdaptiveLightDimming;

            if (IsAdaptiveLightDimmingIsVisible || !IsAdaptiveLightDimming)
                return;

            IsAdaptiveLightDimming = false;
        }

        /// <summary>
        /// Same rule as for dimming: proportional control is turned off when the server no longer
        /// offers it.
        /// </summary>
        private void refreshIsProportionalControlIsVisible(SensorTriggerOptions sensorTriggerOptions)
        {
            IsProportionalControlIsVisible = sensorTriggerOptions.ProportionalControl;

            if (IsProportionalControlIsVisible || !IsProportionalControl)
                return;

            IsProportionalControl = false;
        }

        /// <summary>
        /// Asynchronous and not awaited by any caller; it does nothing without a controller, API
        /// client or sensor.
        /// </summary>
        private async void refreshSensorTriggerOptions()
        {
            if (SelectedController == null || _cloudApiClient == null || SelectedSensor == null)
                return;

            try
            {
                var sensorTriggerOptions = await getSensorTriggerOptions();

                refreshIsProportionalControlIsVisible(sensorTriggerOptions);
                refreshIsAdaptiveLightDimmingIsVisible(sensorTriggerOptions);
            }
            catch (HttpRequestException)
            {
                // These errors will be shown when the save button is tapped
                IsProportionalControlIsVisible = IsProportionalControl;
                // When the request fails, a toggle stays visible only if it is already on, so an
                // existing setting can still be seen and turned off.
                IsAdaptiveLightDimmingIsVisible = IsAdaptiveLightDimming;
            }
        }

        private async Task saveSensorTrigger()
        {
            // A rule needs either at least one selected device or a dosing recipe.
            if (!SelectedDevices.Any()
                && SelectedDosingRecipeId == null)
            {
                await DisplayNoDeviceSelectedAlert();
                return;
            }

            // A null refresh rate is allowed; only an explicit zero is rejected.
            if (PropControlRefreshRate == TimeSpan.Zero)
            {
                await AlertHandler.DisplayAlert(ErrorMessages.ZeroPropControlRefreshRate);
                return;
            }

            // Prevents a second save while one is running, for example after a double tap.
            if (IsSaving)
                return;

            // RulesEvaluator decides whether this device already has sensor-trigger rules; if it
            // does, the user has to confirm before saving.
            var shouldSave = RulesEvaluator.ShowSensorTriggerWarning(SelectedDevice, SelectedRuleGroupId);
            if (shouldSave && !await Confirm(Elnorex.Mobile.Resources.DialogPrompts.ConfirmMultipleRules))
                return;

            IsSaving = true;
            try
            {
                getCalculatedFields(out bool? maxRunForceOff, out decimal setpoint, out decimal deadband);

                if (_sensorTrigger == null)
                {
                    // Create path: the server assigns the id first, then the local copy is added
                    // with that id.
                    var id = await createSensorTrigger(setpoint, deadband, maxRunForceOff);
                    addSensorTriggerToCurrentContainer(id, setpoint, deadband, maxRunForceOff);
                }
                else
                {
                    if (SelectedSensor == null)
                        throw new Exception(ErrorMessages.MustSelectSensor);
                    // Update path: the server is updated first, and the loaded response object is
                    // changed only after that succeeds, so a failed save leaves it untouched.
                    var sensorTrigger = getSensorTriggerRequest(setpoint, deadband, maxRunForceOff);
                    await RulesUpdateService.UpdateDeviceSensorTrigger(_sensorTrigger.Id, sensorTrigger, _bypassFirmwareCheck);

                    // SetpointOffset is not copied because it was read from this same object and
                    // cannot change here.
                    SetRuleResponseFields(_sensorTrigger);
                    _sensorTrigger.SensorId = SelectedSensor.Guid;
                    _sensorTrigger.DayNightOption = (DayNightOption) _selectedTimeOfDayIndex;
                    _sensorTrigger.ComparisonType =
                        RuleDescriptionFormatter.GetComparisonTypeFromDescription(SelectedComparisonType);
                    _sensorTrigger.SetpointValue = setpoint;
                    _sensorTrigger.Deadband = deadband;
                    _sensorTrigger.MinimumDuration = _minimumDuration;
                    _sensorTrigger.MinRunDuration = _minRunDuration;
                    _sensorTrigger.MaxRunDuration = _maxRunDuration;
                    _sensorTrigger.MaxRunForceOff = maxRunForceOff;
                    _sensorTrigger.StartTime = _startTime;
                    _sensorTrigger.EndTime = _endTime;
                    _sensorTrigger.IsOverride = _isOverride;
                    _sensorTrigger.IsProportionalControl = _isProportionalControl;
                    _sensorTrigger.PropControlStartingThrottle = _propControlStartingThrottle;
                    _sensorTrigger.PropControlRefreshRate = _propControlRefreshRate;
                    _sensorTrigger.IsAdaptiveLightDimming = _isAdaptiveLightDimming;
                }

                // Compares the loaded active state with the current one.
                await UpdateControllerIfNeeded(_startIsActive, _isActive);
                RulesMenuViewModel.ForceRefresh = true;
                await DisplayRuleSavedAlert();
                await popNavigation();
            }
            catch (ModelStateException ex)
            {
                // Only the first model-state entry and its first error message are shown.
                var error = ex.ModelStateError?.ModelState?.FirstOrDefault();
                var message = error?.Errors?.FirstOrDefault();
                if (string.IsNullOrEmpty(message))
                {
                    await DisplayAlert(ex);
                    return;
                }

                // Offers a firmware update only when the error is about firmware and at least one
                // controller metadata entry reports an ESP update; otherwise the server's message
                // is shown as it is.
                if (error?.Name == "Firmware" && SelectedController.ControllerMetadata != null
                                              && SelectedController.ControllerMetadata.Any(c =>
                                                  c.IsEspFirmwareUpdateAvailable()))
                    await handleFirmwareUpdate(message);
                else
                    await AlertHandler.DisplayAlert(message);
            }
            catch (Exception ex)
            {
                await DisplayAlert(ex);
            }
            finally
            {
                // Runs on every path, including the early return inside the catch, so saving can
                // always be tried again.
                IsSaving = false;
            }
        }

        /// <summary>
        /// Starts a firmware update for each controller metadata entry that reports one. The first
        /// failure shows an alert and returns without setting the bypass flag.
        /// </summary>
        private async Task handleFirmwareUpdate(string errorMessage)
        {
            if (!await AlertHandler.Confirm($"{errorMessage} Would you like to update to the latest firmware now?"))
                return;

            foreach (var controllerMetadata in SelectedController.ControllerMetadata)
                if (controllerMetadata.IsEspFirmwareUpdateAvailable())
                    try
                    {
                        await _cloudApiClient.PutControllerFirmware(controllerMetadata.ControllerDeviceId, null, "latest");
                    }
                    catch (Exception)
                    {
                        await AlertHandler.DisplayAlert(Elnorex.Mobile.Resources.ErrorMessages.FirmwareUpdateFailed);
                        return;
                    }

            await AlertHandler.DisplayAlert("Firmware update started successfully; press save again to update this rule.");
            // Lets the next save go through with the firmware check skipped; nothing shown resets
            // the flag.
            _bypassFirmwareCheck = true;
        }

        /// <summary>
        /// A change in devices can change which options the controller accepts and whether the
        /// time-of-day choice must be fixed.
        /// </summary>
        private void selectedDevicesOn_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            refreshSensorTriggerOptions();
            updateTimeOfDay();
        }

        private void updateTimeOfDay()
        {
            // With no devices available there is nothing to decide, and the picker keeps its
            // current state.
            if (!Devices.Any())
                return;
            
            // Any selected CO2 device fixes the rule to Day and locks the picker. Setting the
            // index this way also clears custom start and end times, and the index stays at Day
            // after the picker is unlocked again.
            if (SelectedDevices.Any(d => d.Device?.DeviceType.IsCo2() == true))
            {
                SelectedTimeOfDayIndex = (int)DayNightOption.Day;
                TimeOfDayIsEnabled = false;
            }
            else
                TimeOfDayIsEnabled = true;
        }
    }
}
