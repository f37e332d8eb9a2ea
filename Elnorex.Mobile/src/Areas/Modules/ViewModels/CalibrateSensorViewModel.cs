/*
 * Runs a two-point sensor calibration: while started, it listens for live sensor readings,
 * captures a first and then a second measurement against two reference solutions, and on the final
 * continue computes a linear slope and intercept that map raw ADC counts to the reference values.
 * The continue command steps through the phases held in IsFirstReading or IsFirstReadingTds and
 * then IsSecondReading, and the reading handler writes into the measured fields of whichever phase
 * is current. The result is uploaded to the cloud API as an updated sensor, after which the
 * controller's "updateConfig" function is called. Start must be called before readings can arrive,
 * and Stop paired with it to detach the handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using UnitOfMeasure = Elnorex.Models.Operational.UnitOfMeasure;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;

namespace Elnorex.Mobile.Areas.Modules.ViewModels
{
    internal class CalibrateSensorViewModel : BaseViewModel
    {
        /// <summary>
        /// Divisor applied to TDS readings and multiplier applied to TDS reference values; dividing
        /// by 0.5 doubles a reading, so a reading of 1382 is shown as 2764.
        /// </summary>
        private const float _ppmPerMicroSiemen = 0.5f;

        /// <summary>
        /// Sensor being calibrated; its stored slope and intercept are used to back-calculate raw
        /// values when a phase captured no ADC count, and are overwritten after a successful
        /// controller call.
        /// </summary>
        private readonly SensorResponse _sensor;
        private readonly ISensorReadingsUpdater _sensorReadingsUpdater;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IControllerService _controllerService;
        private readonly IAlertHandler _alertHandler;

        /// <summary>
        /// PH sensors start in the IsFirstReading phase and TDS sensors in IsFirstReadingTds (set
        /// by the constructor); the continue command clears the first-phase flag and sets
        /// _isSecondReading.
        /// </summary>
        private bool _isFirstReading = true;
        private bool _isFirstReadingTds;
        private bool _isSecondReading;
        private bool _isUpdating;
        private bool _isComplete;

        /// <summary>
        /// Reference values for the first and second reading, set by the constructor per sensor
        /// type and left at 0 for other types.
        /// </summary>
        private float _solutionValue1;
        private float _solutionValue2;
        private string _solutionSuffix;
        private float _measuredValue1;
        private float _measuredValue2;
        /// <summary>
        /// Latest temperature for this module, overwritten on every reading event, including with
        /// null, and sent as the calibration temperature.
        /// </summary>
        private float? _measuredTemperature;
        private string _formattedTemperature;

        private readonly string _moduleSerialNumber;
        /// <summary>
        /// Raw ADC counts from the last reading in each phase; when null the measured value is
        /// displayed instead and the calibration inverts the stored calibration.
        /// </summary>
        private int? _measuredAdc1;
        private int? _measuredAdc2;
        private string _controllerDeviceId;

        public bool IsFirstReading
        {
            get => _isFirstReading;
            set
            {
                if (_isFirstReading == value)
                    return;
                _isFirstReading = value;
                OnPropertyChanged(nameof(IsFirstReading));
            }
        }

        public bool IsFirstReadingTds
        {
            get => _isFirstReadingTds;
            set
            {
                if (_isFirstReadingTds == value)
                    return;
                _isFirstReadingTds = value;
                OnPropertyChanged(nameof(IsFirstReadingTds));
            }
        }

        public bool IsSecondReading
        {
            get => _isSecondReading;
            set
            {
                if (_isSecondReading == value)
                    return;
                _isSecondReading = value;
                OnPropertyChanged(nameof(IsSecondReading));
            }
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                if (_isUpdating == value)
                    return;
                _isUpdating = value;
                OnPropertyChanged(nameof(IsUpdating));
            }
        }

        public bool IsComplete
        {
            get => _isComplete;
            set
            {
                if (_isComplete == value)
                    return;
                _isComplete = value;
                OnPropertyChanged(nameof(IsComplete));
            }
        }

        public string FormattedTemperature
        {
            get => _formattedTemperature;
            set
            {
                if (_formattedTemperature == value)
                    return;
                _formattedTemperature = value;
                OnPropertyChanged(nameof(FormattedTemperature));
            }
        }

        public bool TemperatureIsVisible { get; }

        public float SolutionValue1
        {
            get => _solutionValue1;
            set
            {
                if (_solutionValue1 == value)
                    return;
                _solutionValue1 = value;
                OnPropertyChanged(nameof(SolutionValue1));
            }
        }

        public float SolutionValue2
        {
            get => _solutionValue2;
            set
            {
                if (_solutionValue2 == value)
                    return;
                _solutionValue2 = value;
                OnPropertyChanged(nameof(SolutionValue2));
            }
        }

        public string SolutionSuffix
        {
            get => _solutionSuffix;
            set
            {
                if (_solutionSuffix == value)
                    return;
                _solutionSuffix = value;
                OnPropertyChanged(nameof(SolutionSuffix));
            }
        }

        public float MeasuredValue1
        {
            get => _measuredValue1;
            set
            {
                if (_measuredValue1 == value)
                    return;
                _measuredValue1 = value;
                OnPropertyChanged(nameof(MeasuredValue1));

                // The text derives from the value only when there is no ADC count, so only then
                // does it need refreshing.
                if (!_measuredAdc1.HasValue)
                    OnPropertyChanged(nameof(MeasuredText1));
            }
        }

        public float MeasuredValue2
        {
            get => _measuredValue2;
            set
            {
                if (_measuredValue2 == value)
                    return;
                _measuredValue2 = value;
                OnPropertyChanged(nameof(MeasuredValue2));

                if (!_measuredAdc2.HasValue)
                    OnPropertyChanged(nameof(MeasuredText2));
            }
        }

        public int? MeasuredAdc1
        {
            get => _measuredAdc1;
            set
            {
                // No equality guard: every assignment notifies, even when the same count is set
                // again.
                _measuredAdc1 = value;
                OnPropertyChanged(nameof(MeasuredAdc1));
                OnPropertyChanged(nameof(MeasuredText1));
            }
        }

        public int? MeasuredAdc2
        {
            get => _measuredAdc2;
            set
            {
                _measuredAdc2 = value;
                OnPropertyChanged(nameof(MeasuredAdc2));
                OnPropertyChanged(nameof(MeasuredText2));
            }
        }

        public string MeasuredText1
        {
            get
            {
                if (!_measuredAdc1.HasValue)
                    return _measuredValue1.ToString();

                // Scales the ADC count by 3.3/4095 and shows two decimals with a "v" suffix; a
                // count of 2048 gives 2048 × 3.3 / 4095 ≈ 1.6504, shown as "1.65v".
                return $"{_measuredAdc1 * 3.3 / 4095:0.00}v";
            }
        }

        public string MeasuredText2
        {
            get
            {
                // Returns null only while IsFirstReading is set; TDS sensors begin with that flag
                // false, so for them this text shows "0" during the first phase.
                if (IsFirstReading)
                    return null;
                if (!_measuredAdc2.HasValue)
                    return _measuredValue2.ToString();

                return $"{_measuredAdc2 * 3.3 / 4095:0.00}v";
            }
        }

        public AsyncCommand ContinueCommand { get; }
        public ISensorReadingsUpdater SensorReadingsUpdater => _sensorReadingsUpdater;

        public CalibrateSensorViewModel(string controllerDeviceId, string moduleSerialNumber, SensorResponse sensor,
            ISensorReadingsUpdater sensorReadingsUpdater, ISensorReadingFormatter sensorReadingFormatter,
            ICloudApiClient cloudApiClient, IControllerService controllerService,
            IAlertHandler alertHandler)
        {
            _moduleSerialNumber = moduleSerialNumber;
            _controllerDeviceId = controllerDeviceId;
            _sensor = sensor;
            _sensorReadingsUpdater = sensorReadingsUpdater;
            _sensorReadingFormatter = sensorReadingFormatter;
            _cloudApiClient = cloudApiClient;
            _controllerService = controllerService;
            _alertHandler = alertHandler;

            // Only PH, PHPercent and TDS get reference values here; any other type keeps both at 0
            // and starts in the IsFirstReading phase.
            switch (sensor.ParticleSensor)
            {
                case ParticleSensor.PH:
                case ParticleSensor.PHPercent:
                    _solutionValue1 = 4;
                    _solutionValue2 = 7;
                    break;

                case ParticleSensor.TDS:
                    _solutionValue1 = 0;
                    _solutionValue2 = 2764;
                    _solutionSuffix = " µS";
                    // TDS uses its own first-phase flag, while the continue command and the
                    // reading handler treat both first-phase flags alike.
                    _isFirstReading = false;
                    _isFirstReadingTds = true;
                    break;
            }

            // Uses the firmware version of the current container; a null container or version
            // makes the check false.
            TemperatureIsVisible = getControllerSupportsCalibrationTemperature(ApplicationSettings.CurrentContainer?.FirmwareVersion);
            ContinueCommand = new AsyncCommand(@continue);
        }

        private static bool getControllerSupportsCalibrationTemperature(int? firmwareVersion)
        {
            // True for versions 160 to 199 and for 214 or above; 180 and 214 pass, while 200 to
            // 213 and anything below 160 fail. Comparisons with a null int? are false, so null
            // gives false.
            if (firmwareVersion >= 160 && firmwareVersion < 200)
                return true;

            if (firmwareVersion >= 214)
                return true;

            return false;
        }

        public void Start()
        {
            // Subscribes before enabling the bypass; Stop undoes both in reverse order, and the
            // handler stays attached to the updater until Stop runs.
            _sensorReadingsUpdater.SensorReadingsUpdated += sensorReadingsUpdater_OnSensorReadingsUpdated;
            _sensorReadingsUpdater.EnableBypassDatabase = true;
        }

        public void Stop()
        {
            _sensorReadingsUpdater.EnableBypassDatabase = false;
            _sensorReadingsUpdater.SensorReadingsUpdated -= sensorReadingsUpdater_OnSensorReadingsUpdated;
        }

        private void sensorReadingsUpdater_OnSensorReadingsUpdated(object sender, SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
        {
            // Without a running Xamarin.Forms application the update runs on the calling thread;
            // otherwise it is marshalled to the main thread, where the bound properties are set.
            if (Xamarin.Forms.Application.Current == null)
            {
                SensorReadingUpdatedInternal(sensorReadingsUpdatedEventArgs);
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                SensorReadingUpdatedInternal(sensorReadingsUpdatedEventArgs);
            });
        }

        private void SensorReadingUpdatedInternal(SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
        {
            // Events that carry no reading for this exact module, sensor type and sensor serial
            // are ignored.
            var sensorReading = getSensorReading(sensorReadingsUpdatedEventArgs.SensorReadings, _sensor.ParticleSensor);

            if (sensorReading == null)
                return;

            // Both first-phase flags write into slot 1; every other state, including after
            // completion, writes into slot 2.
            if (IsFirstReading || IsFirstReadingTds)
            {
                MeasuredAdc1 = sensorReading.CurrentAdc;
                // TDS readings are divided by 0.5, doubling them; other sensors are divided by 1
                // and pass through unchanged.
                MeasuredValue1 = (float) sensorReading.CurrentReading / (_sensor.ParticleSensor == ParticleSensor.TDS ? _ppmPerMicroSiemen : 1f);
            }
            else
            {
                MeasuredAdc2 = sensorReading.CurrentAdc;
                MeasuredValue2 = (float) sensorReading.CurrentReading / (_sensor.ParticleSensor == ParticleSensor.TDS ? _ppmPerMicroSiemen : 1f);
            }

            var temperatureReading = getSensorReading(sensorReadingsUpdatedEventArgs.SensorReadings, ParticleSensor.Temperature);
            // Becomes null when the event has no temperature reading for this module; the
            // displayed temperature then keeps its previous text.
            _measuredTemperature = (float?) temperatureReading?.CurrentReading;

            if (!_measuredTemperature.HasValue)
                return;

            FormattedTemperature = _sensorReadingFormatter.ConvertAndFormat((decimal) _measuredTemperature.Value, ParticleSensor.Temperature);
        }

        private SensorReading getSensorReading(System.Collections.Generic.IEnumerable<SensorReading> sensorReadings,
            ParticleSensor particleSensor)
        {
            // SingleOrDefault returns null when nothing matches and throws when more than one
            // reading matches.
            return sensorReadings.SingleOrDefault(r =>
                r.ModuleSerialNumber == _moduleSerialNumber &&
                r.ParticleSensor == particleSensor &&
                r.SensorSerialNumber == _sensor.SerialNumber);
        }

        private async System.Threading.Tasks.Task @continue()
        {
            // The first two branches only advance the phase; the calculation runs on a press made
            // after the first-phase flag has been cleared.
            if (IsFirstReading)
            {
                IsFirstReading = false;
                IsSecondReading = true;
                return;
            }

            if (IsFirstReadingTds)
            {
                IsFirstReadingTds = false;
                IsSecondReading = true;
                return;
            }

            IsUpdating = true;
            float slope;
            float intercept;
            // Stored calibration, falling back to zero when absent, used only when a phase
            // captured no ADC count.
            var calibrationIntercept = _sensor.CalibrationIntercept ?? default;
            var calibrationSlope = _sensor.CalibrationSlope ?? default;
            var calibrationMultiplier = _sensor.ParticleSensor == ParticleSensor.TDS ? _ppmPerMicroSiemen : 1f;
            // Without an ADC count the raw value is recovered by undoing the stored calibration,
            // (value / multiplier − intercept) / slope; with slope 0.01 and intercept −5, a PH
            // value of 7 gives (7 + 5) / 0.01 = 1200.
            var solutionAdc1 = _measuredAdc1 ?? (_measuredValue1 / calibrationMultiplier - calibrationIntercept) / calibrationSlope;
            var solutionAdc2 = _measuredAdc2 ?? (_measuredValue2 / calibrationMultiplier - calibrationIntercept) / calibrationSlope;

            // Equal raw values would make the slope below divide by zero, so the user is told the
            // readings are duplicates and the phase is left as it is for another attempt.
            if (solutionAdc1 == solutionAdc2)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.CalibrationDuplicateReading);

                IsUpdating = false;
                return;
            }

            // Reference values are scaled by the same multiplier as readings, so TDS references
            // are halved: 2764 becomes 1382.
            var solutionValueToAdc1Multiplier = _solutionValue1 * calibrationMultiplier;
            var solutionValueToAdc2Multiplier = _solutionValue2 * calibrationMultiplier;

            // Line through (raw1, ref1) and (raw2, ref2): for PH with 2000 at 4 and 1500 at 7,
            // slope = (7 − 4) / (1500 − 2000) = −0.006 and intercept = 4 − 2000 × −0.006 = 16, so
            // 1500 × −0.006 + 16 = 7.
            slope = (solutionValueToAdc2Multiplier - solutionValueToAdc1Multiplier) / (solutionAdc2 - solutionAdc1);
            intercept = solutionValueToAdc1Multiplier - (solutionAdc1 * slope);

            // Carries the new slope and intercept plus the last measured temperature, which may be
            // null.
            var updatedSensor = new Sensor
            {
                ModuleId = _sensor.ModuleId,
                Name = _sensor.Name,
                ParticleSensor = _sensor.ParticleSensor,
                CalibrationSlope = slope,
                CalibrationIntercept = intercept,
                CalibrationTemperature = _measuredTemperature
            };

            try
            {
                // A failed upload shows the error and ends the attempt without marking completion.
                await _cloudApiClient.PutSensor(_sensor.Guid, updatedSensor);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
                IsUpdating = false;
                return;
            }

            try
            {
                // Calls the controller's "updateConfig" function with no argument; the local
                // sensor copy takes the new slope and intercept only if this call succeeds.
                await _controllerService.PostFunctionCall(_controllerDeviceId, "updateConfig", null);
                _sensor.CalibrationSlope = slope;
                _sensor.CalibrationIntercept = intercept;
            }
            catch (Exception)
            {
                // A controller failure is reported but does not stop the flow: the cloud update
                // has already succeeded, and the view model is still marked complete.
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed);
            }

            IsUpdating = false;
            IsComplete = true;
        }
    }
}
