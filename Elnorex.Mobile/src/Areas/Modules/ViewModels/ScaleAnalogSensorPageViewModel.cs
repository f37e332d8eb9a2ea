/*
 * Backs a page for editing a sensor's analog scaling. The user picks an input type, a data point
 * metric and a unit, and sets the values that the source range's minimum and maximum should map
 * to; those two values define a linear slope and intercept. The constructor seeds the selections
 * and the calibration from the sensor and from the updater's last reading. Property setters
 * cascade: changing the input type rebuilds the scaling flags and range titles, changing the
 * metric rebuilds the unit list, and changing Minimum or Maximum recomputes slope, intercept and
 * the current-value preview. Start and Stop attach and detach live readings, while saving puts the
 * sensor to the cloud API, asks the controller to reload its config, copies the edits into the
 * passed-in sensor and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;

namespace Elnorex.Mobile.Areas.Modules.ViewModels {
    public class ScaleAnalogSensorPageViewModel :
        BaseViewModel {
        private readonly string _moduleSerialNumber;
        private readonly Guid? _moduleContainerGuid;
        private readonly SensorResponse _sensor;
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly ISensorReadingsUpdater _sensorReadingsUpdater;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;

        private int _selectedUniversalInputTypeIndex;
        private int _selectedDataPointMetricIndex;

        private IList<string> _unitOfMeasures;
        private int _selectedUnitOfMeasureIndex;

        private string _minimumValueTitle;
        private decimal _minimumValue;
        private string _currentValueTitle;
        private decimal _currentValue;
        private string _maximumValueTitle;
        private decimal _maximumValue;

        private string _calibrationSuffix;

        /// <summary>
        /// Scaling flags start from the sensor and are rewritten from the selected input type by
        /// updateScalingFlags; getSourceUnitOfMeasure reads them in a fixed priority order.
        /// </summary>
        private bool _sensorSupportsAnalogVoltageScaling;
        private bool _sensorSupportsCurrentLoopScaling;
        private bool _sensorSupportsResistanceScaling;
        /// <summary>
        /// Unlike the other three flags, this is set only in the constructor, so it can still
        /// choose percentage as the source unit when the selected input type is none of the analog
        /// ones.
        /// </summary>
        private readonly bool _sensorSupportsPercentageScaling;
        private bool _calibrationIsVisible;
        /// <summary>
        /// Edited calibration, applied as value = raw * slope + intercept; it starts from the
        /// sensor's saved values, or 1 and 0 (identity) when those are absent, and is what onSave
        /// sends.
        /// </summary>
        private float _sensorSlope;
        private float _sensorIntercept;

        /// <summary>
        /// Latest reading for this sensor; calculateSourceReading treats it as already scaled by
        /// the sensor's saved calibration and undoes that.
        /// </summary>
        private decimal _lastSensorReading;

        /// <summary>
        /// True only for modules of the Seal product type; it also decides whether
        /// UniversalInputTypes lists every input type or only Disabled.
        /// </summary>
        public bool UniversalInputTypeIsVisible { get; }
        public IList<string> UniversalInputTypes { get; }

        public int SelectedUniversalInputTypeIndex {
            get => _selectedUniversalInputTypeIndex;

            set {
                if (_selectedUniversalInputTypeIndex == value) {
                    return;
                }

                _selectedUniversalInputTypeIndex = value;
                OnPropertyChanged();
                // Flags must be refreshed before the titles, because updateReadingValuesAndTitles
                // reads the source unit from them.
                updateScalingFlags();
                updateReadingValuesAndTitles();
            }
        }

        public UniversalInputType SelectedUniversalInputType => getSelectedUniversalInputType();

        public IList<string> DataPointMetrics { get; }

        public int SelectedDataPointMetricIndex {
            get => _selectedDataPointMetricIndex;

            set {
                if (_selectedDataPointMetricIndex == value) {
                    return;
                }

                _selectedDataPointMetricIndex = value;
                OnPropertyChanged();
                // Each metric has its own unit list, so the unit selection is rebuilt and reset.
                refreshUnitOfMeasures();
            }
        }

        public DataPointMetric SelectedDataPointMetric => getSelectedDataPointMetric();

        public IList<string> UnitOfMeasures {
            get => _unitOfMeasures;

            set {
                // Equals compares list references here; refreshUnitOfMeasures always passes a new
                // list, so every metric change gets past this check.
                if (Equals(_unitOfMeasures, value)) {
                    return;
                }

                _unitOfMeasures = value;
                OnPropertyChanged();
                // Passing through 0 makes the setter see a change even when the index already was
                // 1, so the notifications and the suffix update run. The selection ends at 1,
                // which after sorting is the first entry after "None" when that entry exists; with
                // a one-entry list, 1 is out of range and SelectedUnitOfMeasure reads as none.
                SelectedUnitOfMeasureIndex = 0;
                SelectedUnitOfMeasureIndex = 1;
            }
        }

        public int SelectedUnitOfMeasureIndex {
            get => _selectedUnitOfMeasureIndex;

            set {
                if (_selectedUnitOfMeasureIndex == value) {
                    return;
                }

                _selectedUnitOfMeasureIndex = value;
                OnPropertyChanged();
                // SelectedUnitOfMeasure is computed from the index, so bindings on it need their
                // own notification.
                OnPropertyChanged(nameof(SelectedUnitOfMeasure));
                CalibrationSuffix = SelectedUnitOfMeasure.GetSuffix();
            }
        }

        public UnitOfMeasure SelectedUnitOfMeasure => getSelectedUnitOfMeasure();

        public bool CalibrationIsVisible {
            get => _calibrationIsVisible;

            set {
                if (value == _calibrationIsVisible) {
                    return;
                }

                _calibrationIsVisible = value;
                OnPropertyChanged();
            }
        }

        public decimal MinimumValue {
            get => _minimumValue;

            set {
                if (value == _minimumValue) {
                    return;
                }

                _minimumValue = value;

                OnPropertyChanged();
                // Refits slope and intercept so the source range's minimum maps to MinimumValue
                // and its maximum to MaximumValue, then refreshes the current-value preview under
                // the new line.
                updateSlopeIntercept((float) _minimumValue, (float) _maximumValue);
                updateCurrentValue();
            }
        }

        public string MinimumValueTitle {
            get => _minimumValueTitle;

            private set {
                if (value == _minimumValueTitle) {
                    return;
                }

                _minimumValueTitle = value;
                OnPropertyChanged();
            }
        }

        public decimal CurrentValue {
            get => _currentValue;

            set {
                if (value == _currentValue) {
                    return;
                }

                _currentValue = value;
                OnPropertyChanged();
            }
        }

        public string CurrentValueTitle {
            get => _currentValueTitle;

            private set {
                if (value == _currentValueTitle) {
                    return;
                }

                _currentValueTitle = value;
                OnPropertyChanged();
            }
        }

        public decimal MaximumValue {
            get => _maximumValue;

            set {
                if (value == _maximumValue) {
                    return;
                }

                _maximumValue = value;

                OnPropertyChanged();
                // Changing only one end keeps the other end's value, so the line pivots around
                // that end.
                updateSlopeIntercept((float) _minimumValue, (float) _maximumValue);
                updateCurrentValue();
            }
        }

        public string MaximumValueTitle {
            get => _maximumValueTitle;

            private set {
                if (value == _maximumValueTitle) {
                    return;
                }

                _maximumValueTitle = value;
                OnPropertyChanged();
            }
        }

        public string CalibrationSuffix {
            get => _calibrationSuffix;

            set {
                if (value == _calibrationSuffix) {
                    return;
                }

                _calibrationSuffix = value;
                OnPropertyChanged();
            }
        }

        public AsyncCommand SaveCommand { get; }

        /// <summary>
        /// Read straight from the application service; this class raises no change notification for
        /// it.
        /// </summary>
        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        /// <summary>
        /// sensor is dereferenced at once and must be non-null; module and the optional services
        /// may be null. Without a formatter the titles show empty parentheses, as in "Minimum ()",
        /// and Start, Stop and onSave need the updater, alert handler and navigation to be present.
        /// </summary>
        public ScaleAnalogSensorPageViewModel(
            ModuleResponse module,
            SensorResponse sensor,
            IAppServices appServices,
            IPageServices pageServices = null,
            ISensorReadingsUpdater sensorReadingsUpdater = null,
            ISensorReadingFormatter sensorReadingFormatter = null) {

            _moduleSerialNumber = module?.SerialNumber;
            _moduleContainerGuid = module?.ContainerGuid;

            _sensor = sensor;
            _sensorSupportsAnalogVoltageScaling = _sensor.SupportsAnalogVoltageScaling;
            _sensorSupportsCurrentLoopScaling = _sensor.SupportsCurrentLoopScaling;
            _sensorSupportsResistanceScaling = _sensor.SupportsResistanceScaling;
            _sensorSupportsPercentageScaling = _sensor.SupportsPercentageScaling;
            _sensorSlope = _sensor.CalibrationSlope ?? 1.0f;
            _sensorIntercept = _sensor.CalibrationIntercept ?? 0.0f;
            _applicationService = appServices.ApplicationService;
            _cloudApiClient = appServices.CloudApiClient;
            _sensorReadingsUpdater = sensorReadingsUpdater;
            _sensorReadingFormatter = sensorReadingFormatter;
            _navigation = pageServices?.Navigation;
            _alertHandler = pageServices?.AlertHandler;

            UniversalInputTypeIsVisible = module?.ProductType == ProductType.Seal;
            UniversalInputTypes = getUniversalInputTypes();
            // IndexOf gives -1 when the sensor has no input type or its description is not listed
            // (for a non-Seal module, anything but Disabled), and the getter then falls back to
            // Disabled. The field is set directly so no setter side effects run yet.
            _selectedUniversalInputTypeIndex = UniversalInputTypes.IndexOf(sensor.UniversalInputType?.ToDescription());

            DataPointMetrics = sortEnumDescriptions(DataPointMetricExtensions.GetDescriptions());
            // Must be set before refreshUnitOfMeasures, which builds the unit list for
            // SelectedDataPointMetric.
            _selectedDataPointMetricIndex = DataPointMetrics.IndexOf(_sensor.CalibrationDataPointMetric.GetValueOrDefault(DataPointMetric.none).ToDescription());

            refreshUnitOfMeasures();
            // Replaces the index 1 left by refreshUnitOfMeasures with the sensor's saved unit,
            // directly and without notification; an unlisted unit gives -1, which reads as none.
            _selectedUnitOfMeasureIndex = UnitOfMeasures.IndexOf(_sensor.CalibrationUnitOfMeasure.GetValueOrDefault(UnitOfMeasure.none).ToDescription(SelectedDataPointMetric));

            var lastSensorReadings = _sensorReadingsUpdater?.LastSensorReadings;
            // Matches on module serial number and particle sensor only; with no updater, no
            // readings or no match, the reading starts at 0.
            var lastSensorReading = lastSensorReadings?.FirstOrDefault(r => r.ModuleSerialNumber == _moduleSerialNumber && r.ParticleSensor == _sensor.ParticleSensor);
            _lastSensorReading = lastSensorReading?.CurrentReading ?? 0.0M;

            updateCalibrationIsVisible();
            // Runs the Minimum and Maximum setters, which refit slope and intercept from the
            // mapped range ends; since those ends come from the current line, the refit ends up
            // describing the same line.
            updateReadingValuesAndTitles();
            // Recomputed because the suffix set during refreshUnitOfMeasures belonged to index 1,
            // not to the saved unit.
            CalibrationSuffix = SelectedUnitOfMeasure.GetSuffix();

            SaveCommand = new AsyncCommand(onSave);
        }

        /// <summary>
        /// Subscribes to live readings and sets the updater's bypass flag; pair it with Stop, as
        /// calling it twice attaches the handler twice since C# events keep duplicate handlers.
        /// </summary>
        public void Start() {
            _sensorReadingsUpdater.SensorReadingsUpdated += sensorReadingsUpdater_OnSensorReadingsUpdated;
            _sensorReadingsUpdater.EnableBypassDatabase = true;
        }

        /// <summary>
        /// Undoes Start in reverse order.
        /// </summary>
        public void Stop() {
            _sensorReadingsUpdater.EnableBypassDatabase = false;
            _sensorReadingsUpdater.SensorReadingsUpdated -= sensorReadingsUpdater_OnSensorReadingsUpdated;
        }

        /// <summary>
        /// Out-of-range indexes, such as -1 from a failed IndexOf, map to none rather than
        /// throwing; the other two selection getters follow the same rule.
        /// </summary>
        private DataPointMetric getSelectedDataPointMetric() {
            return _selectedDataPointMetricIndex >= 0 && _selectedDataPointMetricIndex < DataPointMetrics.Count
                ? DataPointMetricExtensions.GetFromDescription(DataPointMetrics[_selectedDataPointMetricIndex])
                : DataPointMetric.none;
        }

        private UnitOfMeasure getSelectedUnitOfMeasure() {
            return _selectedUnitOfMeasureIndex >= 0 && _selectedUnitOfMeasureIndex < UnitOfMeasures.Count
                ? UnitOfMeasureExtensions.GetFromDescription(UnitOfMeasures[_selectedUnitOfMeasureIndex], SelectedDataPointMetric)
                : UnitOfMeasure.none;
        }

        private UniversalInputType getSelectedUniversalInputType() {
            return _selectedUniversalInputTypeIndex >= 0 && _selectedUniversalInputTypeIndex < UniversalInputTypes.Count
                ? UniversalInputTypeExtensions.GetFromDescription(UniversalInputTypes[_selectedUniversalInputTypeIndex])
                : UniversalInputType.Disabled;
        }

        /// <summary>
        /// Also requires the sensor serial number to match; SingleOrDefault returns null when
        /// nothing matches and throws InvalidOperationException if more than one reading matches.
        /// </summary>
        private SensorReading getSensorReading(
            IEnumerable<SensorReading> sensorReadings,
            ParticleSensor particleSensor) {

            return sensorReadings.SingleOrDefault(r =>
                r.ModuleSerialNumber == _moduleSerialNumber &&
                r.ParticleSensor == particleSensor &&
                r.SensorSerialNumber == _sensor.SerialNumber);
        }

        /// <summary>
        /// The first set flag wins, in the order voltage, current, resistance, percentage; with
        /// none set, the source unit is none.
        /// </summary>
        private UnitOfMeasure getSourceUnitOfMeasure() {
            if (_sensorSupportsAnalogVoltageScaling) { return UnitOfMeasure.mV; }
            if (_sensorSupportsCurrentLoopScaling) { return UnitOfMeasure.mA; }
            if (_sensorSupportsResistanceScaling) { return UnitOfMeasure.Ohm; }
            if (_sensorSupportsPercentageScaling) { return UnitOfMeasure.percentage; }

            return UnitOfMeasure.none;
        }

        private IList<string> getUniversalInputTypes() {
            if (!UniversalInputTypeIsVisible) {
                return new List<string>(2) { UniversalInputType.Disabled.ToDescription() };
            }

            // The capacity leaves out Disabled, which is skipped below, so Disabled is never
            // offered for a Seal module.
            var results = new List<string>(Enum.GetValues(typeof(UniversalInputType)).Length - 1);
            foreach (UniversalInputType universalInputType in Enum.GetValues(typeof(UniversalInputType))) {
                if (universalInputType == UniversalInputType.Disabled) {
                    continue;
                }

                results.Add(universalInputType.ToDescription());
            }

            return results;
        }

        /// <summary>
        /// Sends the edited selections and calibration; the module, name and particle sensor are
        /// copied unchanged from the sensor.
        /// </summary>
        private async Task onSave() {
            var request = new Sensor {
                ModuleId = _sensor.ModuleId,
                Name = _sensor.Name,
                ParticleSensor = _sensor.ParticleSensor,
                UniversalInputType = SelectedUniversalInputType,
                CalibrationDataPointMetric = SelectedDataPointMetric,
                CalibrationUnitOfMeasure = SelectedUnitOfMeasure,
                CalibrationSlope = _sensorSlope,
                CalibrationIntercept = _sensorIntercept
            };

            try {
                await _cloudApiClient.PutSensor(_sensor.Guid, request);
            }
            catch (HttpRequestException e) {
                // A failed put shows the error and returns before the local sensor is changed or
                // the page is closed. Only HttpRequestException is caught, so other failures
                // propagate to the command.
                await _alertHandler.DisplayAlert(e);
                return;
            }

            try {
                // The sensor is already saved at this point, so a failed controller update only
                // warns, and the local copy is still updated and the page closed.
                var deviceId = _applicationService.SelectedController.GetControllerDeviceId(_moduleContainerGuid);
                await _cloudApiClient.PostControllerFunctionCall(deviceId, "updateConfig", null);
            }
            catch (HttpRequestException) {
                await _alertHandler.DisplayAlert(Resources.ErrorMessages.ControllerUpdateFailed);
            }

            // Compared before the copy-back below overwrites the sensor's value.
            var universalInputTypeChanged = _sensor.UniversalInputType != SelectedUniversalInputType;
            _sensor.UniversalInputType = SelectedUniversalInputType;
            _sensor.CalibrationDataPointMetric = SelectedDataPointMetric;
            _sensor.CalibrationUnitOfMeasure = SelectedUnitOfMeasure;
            _sensor.CalibrationSlope = _sensorSlope;
            _sensor.CalibrationIntercept = _sensorIntercept;
            // Rules eligibility is off only for StandardDigital inputs.
            _sensor.IsEligibleForRules = SelectedUniversalInputType != UniversalInputType.StandardDigital;
            _sensor.SupportsAnalogVoltageScaling = _sensorSupportsAnalogVoltageScaling;
            _sensor.SupportsCurrentLoopScaling = _sensorSupportsCurrentLoopScaling;
            _sensor.SupportsResistanceScaling = _sensorSupportsResistanceScaling;

            if (universalInputTypeChanged) {
                // Listeners are notified only when the input type changed.
                MessagingCenter.Send(this, "CurrentControllerUpdated");
            }

            await _navigation.PopAsync();
        }

        private void refreshUnitOfMeasures() {
            UnitOfMeasures = sortEnumDescriptions(SelectedDataPointMetric.GetDescriptions());
        }

        /// <summary>
        /// Undoes the sensor's saved calibration, not the edited one: raw = (reading - intercept) /
        /// slope, with a zero slope treated as 1. A saved slope of 2, an intercept of 1 and a
        /// reading of 9 give a raw value of 4.
        /// </summary>
        private decimal calculateSourceReading() {
            var slope = _sensor.CalibrationSlope ?? 1.0f;
            var intercept = _sensor.CalibrationIntercept ?? 0.0f;

            return (decimal) (((float) _lastSensorReading - intercept) / (slope != 0.0f ? slope : 1.0f));
        }

        /// <summary>
        /// When Application.Current is null, the update runs inline on the caller's thread;
        /// otherwise it is posted to the main thread because it changes bound properties.
        /// </summary>
        private void sensorReadingsUpdater_OnSensorReadingsUpdated(object sender, SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs) {
            if (Application.Current == null) {
                updateCurrentReading(sensorReadingsUpdatedEventArgs);
                return;
            }

            Device.BeginInvokeOnMainThread(() => { updateCurrentReading(sensorReadingsUpdatedEventArgs); });
        }

        /// <summary>
        /// Applies the edited calibration in float arithmetic, so results carry float precision
        /// before the decimal conversion.
        /// </summary>
        private decimal slopeIntercept(decimal value) {
            return (decimal) ((float) value * _sensorSlope + _sensorIntercept);
        }

        /// <summary>
        /// Puts "None" first and the rest in ascending string order; for example Volume, None, Area
        /// become None, Area, Volume.
        /// </summary>
        private static List<string> sortEnumDescriptions(IEnumerable<string> descriptions) {
            return descriptions.OrderBy(s => s == "None" ? 0 : 1)
                .ThenBy(s => s)
                .ToList();
        }

        private void updateCalibrationIsVisible() {
            // Percentage scaling alone does not show the calibration fields.
            CalibrationIsVisible = _sensorSupportsAnalogVoltageScaling || _sensorSupportsCurrentLoopScaling || _sensorSupportsResistanceScaling;
        }

        private void updateCurrentReading(SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs) {
            // Readings without an exact match are ignored and leave the last value in place.
            var sensorReading = getSensorReading(sensorReadingsUpdatedEventArgs.SensorReadings, _sensor.ParticleSensor);

            if (sensorReading == null) {
                return;
            }

            _lastSensorReading = sensorReading.CurrentReading;
            updateCurrentValue();
        }

        private void updateCurrentValue() {
            // Previews the latest reading under the edited calibration: the title shows the raw
            // value in the source unit, and the value shows it re-scaled and rounded to two
            // decimals. With the raw 4 from calculateSourceReading and an edited slope of 3 and
            // intercept of 0, CurrentValue becomes 12.
            var currentValue = calculateSourceReading();
            var formattedCurrentReading = _sensorReadingFormatter?.Format(currentValue, getSourceUnitOfMeasure(), null);

            CurrentValueTitle = $"Current ({formattedCurrentReading})";
            CurrentValue = Math.Round(slopeIntercept(currentValue), 2);
        }

        private void updateReadingValuesAndTitles() {
            var sourceUnitOfMeasure = getSourceUnitOfMeasure();

            var min = sourceUnitOfMeasure.GetMinRange();
            var max = sourceUnitOfMeasure.GetMaxRange(_sensor.ParticleSensor);
            // Both ends are mapped before either setter runs. Setting MinimumValue refits the line
            // against the old MaximumValue, and setting MaximumValue afterwards, with a value
            // taken from the old line, restores that line. The maximum range depends on the
            // particle sensor as well as the unit.
            var minMappedValue = slopeIntercept(min);
            var maxMappedValue = slopeIntercept(max);

            var formattedMin = _sensorReadingFormatter?.Format(min, sourceUnitOfMeasure, null);
            var formattedMax = _sensorReadingFormatter?.Format(max, sourceUnitOfMeasure, null);

            MinimumValueTitle = $"Minimum ({formattedMin})";
            MinimumValue = minMappedValue;
            MaximumValueTitle = $"Maximum ({formattedMax})";
            MaximumValue = maxMappedValue;
            updateCurrentValue();
        }

        private void updateScalingFlags() {
            // Selecting any other input type clears all three flags, leaving only the fixed
            // percentage flag to choose the source unit.
            _sensorSupportsAnalogVoltageScaling = SelectedUniversalInputType == UniversalInputType.AnalogVoltage;
            _sensorSupportsCurrentLoopScaling = SelectedUniversalInputType == UniversalInputType.AnalogCurrent;
            _sensorSupportsResistanceScaling = SelectedUniversalInputType == UniversalInputType.AnalogResistance;

            updateCalibrationIsVisible();
        }

        /// <summary>
        /// Fits the line through (x1, y1) and (x2, y2), where x holds the source range ends and y
        /// the chosen values; a range of 0 to 10 with values 0 and 100 gives a slope of 10 and an
        /// intercept of 0.
        /// </summary>
        private void updateSlopeIntercept(float y1, float y2) {
            var unitOfMeasure = getSourceUnitOfMeasure();
            var x1 = (float) unitOfMeasure.GetMinRange();
            var x2 = (float) unitOfMeasure.GetMaxRange(_sensor.ParticleSensor);

            _sensorSlope = (y2 - y1) / (x2 - x1);
            _sensorIntercept = y1 - _sensorSlope * x1;
        }
    }
}
