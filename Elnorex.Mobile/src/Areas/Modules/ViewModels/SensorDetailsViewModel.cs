/*
 * Backs the sensor detail screen: the editable name, the manual adjustment (calibration
 * intercept), and capability flags derived from the module's product type and the particle sensor
 * kind. For CO2 sensors, saving and adjustment stay locked until a fresh reading arrives. Readings
 * come from the shared updater, which this model joins in Appearing and leaves in Disappearing, so
 * those calls must be made in pairs. Saving first stores the substrate configuration through the
 * base class and then sends the sensor update through the rules service. It then copies the saved
 * values into the held sensor response and pops the page.
 */
using System;
using System.Linq;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Modules.ViewModels
{
    class SensorDetailsViewModel : SubstrateConfigViewModel
    {
        private readonly Guid _moduleId;
        private readonly Guid? _moduleContainerGuid;
        private readonly ProductType _moduleProductType;
        private readonly string _moduleSerialNumber;
        private readonly SensorResponse _sensor;

        private readonly IApplicationService _applicationService;
        
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        private readonly ISensorReadingConverter _sensorReadingConverter;
        private readonly IRulesUpdateService _rulesUpdateService;

        private readonly ISensorReadingsUpdater _sensorReadingUpdater;

        private string _name;
        private bool _isSaving;

        /// <summary>
        /// Current adjustment value. It starts at the sensor's CalibrationIntercept, or 0 when that
        /// is null.
        /// </summary>
        private float _adjustment;
        private readonly int _controllerFirmwareVersion;
        /// <summary>
        /// Taken from the first usable reading. AdjustmentIsEnabled and CalibrateToValueIsEnabled
        /// both depend on it.
        /// </summary>
        private ushort? _calibrationTimestamp;
        /// <summary>
        /// Adjustment at construction time. Subtracting it from the current adjustment gives the
        /// delta applied to the preview reading.
        /// </summary>
        private readonly float _originalAdjustmentValue;
        private string _currentAdjustmentReading;
        /// <summary>
        /// Latest converted reading while adjustment is enabled, otherwise null. A null value
        /// blanks the preview.
        /// </summary>
        private decimal? _newAdjustmentValue;
        private string _newAdjustmentReading;
        private readonly SensorReadingFormatter _sensorReadingFormatter;
        private bool _isWaitingForSensorData;
        private readonly string _vendorProductName;
        /// <summary>
        /// Null when no controller is selected, and then treated as false by AdjustmentIsEnabled.
        /// </summary>
        private readonly bool? _supportsWeatherStationParCalibration;

        public ParticleSensor ParticleSensor
        {
            get { return _sensor.ParticleSensor; }
        }

        public string ParticleSensorDescription
        {
            get { return ParticleSensor.ToDescription(); }
        }

        /// <summary>
        /// Unlike the row label, this shows only "#" and the serial, for example "#123", and it is
        /// empty when the serial is blank.
        /// </summary>
        public string SerialNumberLabel => string.IsNullOrWhiteSpace(_sensor?.SerialNumber)
            ? ""
            : $"#" + _sensor.SerialNumber;

        public bool HasSerialNumber => !string.IsNullOrWhiteSpace(SerialNumberLabel);

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) { return; }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Changing the adjustment recomputes the preview reading right away, so moving the slider
        /// updates NewAdjustmentReading.
        /// </summary>
        public float Adjustment
        {
            get { return _adjustment; }
            set { 
                if (_adjustment == value) { return; }
                _adjustment = value;
                OnPropertyChanged(nameof(Adjustment));
                updateNewAdjustmentReading();
            }
        }

        public string CurrentAdjustmentReading
        {
            get { return _currentAdjustmentReading; }
            set {
                if (_currentAdjustmentReading != value) {
                    _currentAdjustmentReading = value;
                    OnPropertyChanged(nameof(CurrentAdjustmentReading));
                }
            }
        }

        public string NewAdjustmentReading
        {
            get { return _newAdjustmentReading; }
            set {
                if (_newAdjustmentReading != value) {
                    _newAdjustmentReading = value;
                    OnPropertyChanged(nameof(NewAdjustmentReading));
                }
            }
        }

        /// <summary>
        /// The range is symmetric around zero: a range of 5 gives Min -5 and Max 5, moved in
        /// StepValue increments.
        /// </summary>
        public float MinAdjustment
        {
            get {
                return ParticleSensor.GetManualAdjustmentRange(_vendorProductName) * -1.0f;
            }
        }

        public float MaxAdjustment
        {
            get {
                return ParticleSensor.GetManualAdjustmentRange(_vendorProductName);
            }
        }

        public float StepValue
        {
            get {
                return ParticleSensor.GetManualAdjustmentStepValue(_vendorProductName);
            }
        }

        /// <summary>
        /// Null when no converter was supplied, and the preview then stays blank because no
        /// formatter exists either.
        /// </summary>
        public UnitOfMeasure? AdjustmentUnitOfMeasure => _sensorReadingConverter?.GetUnitOfMeasureForParticleSensor(ParticleSensor);

        public bool IsSaving
        {
            get { return _isSaving; }
            set {
                if (_isSaving == value) { return; }

                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
                // The toolbar text depends on IsSaving, so it is raised here too.
                OnPropertyChanged(nameof(SaveToolbarItemText));
            }
        }

        public string SaveToolbarItemText => _isSaving
            ? "Saving..."
            : "Save";

        /// <summary>
        /// Takkt modules never allow adjustment. For other modules the answer depends on firmware,
        /// the calibration timestamp, the vendor product name and the weather station option.
        /// </summary>
        public bool AdjustmentIsEnabled
        {
            get {
                if (_moduleProductType == ProductType.Takkt)
                {
                    return false;
                }
                return ParticleSensor.AllowManualAdjustment(_controllerFirmwareVersion, _calibrationTimestamp, _vendorProductName, _supportsWeatherStationParCalibration ?? false);
            }
        }

        public bool CalibrationIsEnabled
        {
            get {
                if (_moduleProductType == ProductType.Takkt)
                {
                    return false;
                }
                return ParticleSensor.SupportsCalibration();
            }
        }

        public bool CalibrateToValueIsEnabled
        {
            get {
                if (_moduleProductType == ProductType.Takkt)
                {
                    return false;
                }
                return ParticleSensor.AllowCalibrateToValue(_controllerFirmwareVersion, _calibrationTimestamp);
            }
        }

        /// <summary>
        /// Takkt modules hide this even when the sensor supports scaling. WeStation modules always
        /// show it, and other modules show it when any of the four scaling kinds is supported.
        /// </summary>
        public bool ConfigureAnalogInputIsVisible
        {
            get
            {
                if (_moduleProductType == ProductType.Takkt)
                {
                    return false;
                }
                return _moduleProductType == ProductType.WeStation
                       || _sensor.SupportsAnalogVoltageScaling
                       || _sensor.SupportsCurrentLoopScaling
                       || _sensor.SupportsResistanceScaling
                       || _sensor.SupportsPercentageScaling;
            }
        }

        /// <summary>
        /// The reverse of the check above: only Takkt modules with some scaling support qualify,
        /// and the sensor type then decides.
        /// </summary>
        public bool CalibrateNorrorexIsEnabled
        {
            get
            {
                if (_moduleProductType == ProductType.Takkt
                    && (_sensor.SupportsAnalogVoltageScaling || _sensor.SupportsCurrentLoopScaling ||
                        _sensor.SupportsResistanceScaling || _sensor.SupportsPercentageScaling))
                {
                    return _sensor.SensorType.SupportsNorrorexCalibration();
                }
                return false;
            }
        }

        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        /// <summary>
        /// Only CO2 sensors wait for a live reading before adjustment and saving.
        /// </summary>
        public bool NeedToWaitForSensorData => ParticleSensor == ParticleSensor.Co2;

        public bool IsWaitingForSensorData
        {
            get { return _isWaitingForSensorData; }
            set {
                if (_isWaitingForSensorData != value) {
                    _isWaitingForSensorData = value;
                    OnPropertyChanged(nameof(IsWaitingForSensorData));
                    // HasSensorData is the negation of this flag, so both notify together.
                    OnPropertyChanged(nameof(HasSensorData));
                } 
            }
        }

        public bool HasSensorData => !IsWaitingForSensorData;

        public AsyncCommand SaveCommand { get; }

        /// <summary>
        /// Every dependency after the application service is optional. Without a converter there is
        /// no formatter and no preview. Without an updater no readings arrive. Saving uses the
        /// rules service, navigation and alert handler directly.
        /// </summary>
        public SensorDetailsViewModel(
            ModuleResponse module, 
            SensorResponse sensor, 
            SensorReading lastSensorReading,
            IApplicationService applicationService, 
            IRulesUpdateService rulesUpdateService = null, 
            INavigation navigation = null, 
            IAlertHandler alertHandler = null,
            ISensorReadingConverter sensorReadingConverter = null,
            ISensorReadingsUpdater sensorReadingUpdater = null,
            ICloudApiClient cloudApiClient = null) : base(module, applicationService, cloudApiClient, alertHandler, sensor)
        {
            _moduleId = module.Guid;
            _moduleContainerGuid = module.ContainerGuid;
            _moduleProductType = module.ProductType;
            _moduleSerialNumber = module.SerialNumber;
            _vendorProductName = module.VendorProductName;
            _sensor = sensor;
            _applicationService = applicationService;
            _navigation = navigation;
            _alertHandler = alertHandler;
            _rulesUpdateService = rulesUpdateService;
            _sensorReadingConverter = sensorReadingConverter;
            _sensorReadingUpdater = sensorReadingUpdater;

            if (_sensorReadingConverter != null)
            {
                _sensorReadingFormatter = new SensorReadingFormatter(_sensorReadingConverter);
            }

            _name = sensor.Name;
            _adjustment = sensor.CalibrationIntercept ?? 0;
            _originalAdjustmentValue = _adjustment;
            // Firmware version 0 stands in when no controller is selected.
            _controllerFirmwareVersion = _applicationService.SelectedController?.FirmwareVersion ?? 0;

            Container sc = _applicationService.SelectedController;
            if (sc == null)
            {
                _supportsWeatherStationParCalibration = null;
            }
            else
            {
                _supportsWeatherStationParCalibration = sc.FirmwareOptions.WeatherStationParCalibration;
            }
            
            // Starts as waiting so the check below does not return early. The check then clears
            // the flag at once unless this is a CO2 sensor with a missing or stale reading.
            IsWaitingForSensorData = true;
            DetermineIfWaitingForSensorData(lastSensorReading);

            SaveCommand = new AsyncCommand(save);
        }

        /// <summary>
        /// Acts only while waiting, so the calibration timestamp is captured once. Example: a CO2
        /// sensor whose last reading is stale stays waiting. The first fresh reading from the
        /// updater then clears the flag and fills in the timestamp and the current reading.
        /// </summary>
        private void DetermineIfWaitingForSensorData(SensorReading lastSensorReading)
        {
            if (!IsWaitingForSensorData)
            {
                return;
            }
            
            bool nextIsWaitingForSensorData = false;
            try
            {
                nextIsWaitingForSensorData = NeedToWaitForSensorData 
                                             && (lastSensorReading == null || lastSensorReading.IsStale);

                if (!nextIsWaitingForSensorData)
                {
                    _calibrationTimestamp = lastSensorReading?.CalibrationTimestamp;
                    CurrentAdjustmentReading = lastSensorReading?.FormattedReading;

                    // The two flags depend on the timestamp just set, so bindings are told to read
                    // them again.
                    OnPropertyChanged(nameof(AdjustmentIsEnabled));
                    OnPropertyChanged(nameof(CalibrateToValueIsEnabled));
                }
            }
            finally
            {
                // Runs in finally, so the waiting flag takes its computed value even if a property
                // notification throws.
                IsWaitingForSensorData = nextIsWaitingForSensorData;
            }
        }
        
        private async System.Threading.Tasks.Task save()
        {
            // Ignores repeated taps while a save is running, and ignores saves while a CO2 reading
            // is still pending.
            if (_isSaving || IsWaitingForSensorData) { return; }
            IsSaving = true;

            try
            {
                SaveSubstrateConfigResult saveResult = await SaveSubstrateConfig();
                // A failed substrate save stops here, before the sensor update is sent.
                if (!saveResult.Success)
                {
                    IsSaving = false;
                    return;
                }

                var sensor = new Elnorex.Services.CloudApi.Models.Sensor { ModuleId = _moduleId, ParticleSensor = _sensor.ParticleSensor, Name = _name };
                // The intercept is sent, and mirrored into the local sensor, only when adjustment
                // is allowed. Otherwise the update carries no intercept.
                if (AdjustmentIsEnabled)
                {
                    float currentAdjustment = _adjustment;
                    sensor.CalibrationIntercept = currentAdjustment;
                    _sensor.CalibrationIntercept = currentAdjustment;
                }

                sensor.GrowMedium = saveResult.SelectedGrowMedium;
                sensor.SoilEcType = saveResult.SelectedSoilEcType;

                var deviceId = _applicationService.SelectedController.GetControllerDeviceId(_moduleContainerGuid);

                // The last argument asks for a configuration push unless the substrate save said
                // to skip it.
                await _rulesUpdateService.UpdateSensor(
                    _sensor.Guid,
                    sensor,
                    deviceId,
                    !saveResult.SkipConfigUpdate);
                
                _sensor.Name = _name;
                _sensor.GrowMedium = sensor.GrowMedium;
                _sensor.SoilEcType = sensor.SoilEcType;
                await _navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // Any failure, including in the substrate save or the pop, is shown as an alert,
                // and the page stays open.
                await _alertHandler.DisplayAlert(ex);
            }

            IsSaving = false;
        }

        /// <summary>
        /// Raises the updater's enabled count and subscribes to its readings. Each call needs a
        /// matching Disappearing(false).
        /// </summary>
        public void Appearing()
        {
            if (_sensorReadingUpdater != null)
            {
                _sensorReadingUpdater.IncrementEnabledCounter();
                _sensorReadingUpdater.SensorReadingsUpdated += sensorReadingUpdater_SensorReadingsUpdated;
            }
        }

        /// <summary>
        /// When isCalibrating is true, both the enabled count and the subscription are left in
        /// place.
        /// </summary>
        public void Disappearing(bool isCalibrating)
        {
            if (_sensorReadingUpdater != null && !isCalibrating)
            {
                _sensorReadingUpdater.DecrementEnabledCounter();
                _sensorReadingUpdater.SensorReadingsUpdated -= sensorReadingUpdater_SensorReadingsUpdated;
            }
        }

        private void sensorReadingUpdater_SensorReadingsUpdated(object sender, SensorReadingsUpdatedEventArgs e)
        {
            // Events may arrive off the UI thread, so the work is moved to the main thread before
            // bound properties change.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A reading matches only when the particle sensor, module serial and sensor serial
                // are all equal. With no match the result is null, which keeps a CO2 sensor
                // waiting.
                var modifiedSensorReading = e.SensorReadings?.FirstOrDefault(r => r.ParticleSensor == _sensor.ParticleSensor
                                                                            && r.ModuleSerialNumber == _moduleSerialNumber
                                                                            && r.SensorSerialNumber == _sensor.SerialNumber);

                DetermineIfWaitingForSensorData(modifiedSensorReading);

                if (HasSensorData && modifiedSensorReading != null)
                {
                    if (AdjustmentIsEnabled)
                    {
                        _newAdjustmentValue = modifiedSensorReading?.ConvertedCurrentReading;
                    }
                    else
                    {
                        _newAdjustmentValue = null;
                    }
                    CurrentAdjustmentReading = modifiedSensorReading?.FormattedReading;
                    updateNewAdjustmentReading();
                }
            });
        }

        /// <summary>
        /// Preview of the reading after adjustment: the latest converted reading plus the change
        /// made so far. Example: original 1.0, slider at 1.5 and reading 400 give 400.5, which is
        /// then converted and formatted. The preview is blank when there is no reading, adjustment
        /// is off, or there is no formatter.
        /// </summary>
        private void updateNewAdjustmentReading()
        {
            if (_newAdjustmentValue != null && AdjustmentIsEnabled && _sensorReadingFormatter != null)
            {
                var sensorIntercept = _adjustment - _originalAdjustmentValue;
                NewAdjustmentReading = _sensorReadingFormatter.ConvertAndFormat(_newAdjustmentValue.Value + (decimal)sensorIntercept, ParticleSensor, AdjustmentUnitOfMeasure);
            }
            else
            {
                NewAdjustmentReading = "";
            }
        }
    }
}
