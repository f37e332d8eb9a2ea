/*
 * Calibrates a sensor to a single target value through the controller: the update command posts a
 * "calibrate" function call carrying the module serial, sensor type, target value and a
 * time-of-day stamp, then polls until a live reading echoes that stamp back. Readings received
 * while Start's subscription is active update the displayed CurrentReading and the last stamp
 * reported by the controller. On a match within 15 seconds, the cloud API sensor is saved with
 * slope 1, intercept 0 and the calibration value; otherwise the user is alerted. Start and Stop
 * must be paired so the handler is detached.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using Elnorex.Services;
using Device = Xamarin.Forms.Device;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;

namespace Elnorex.Mobile.Areas.Modules.ViewModels
{
    internal class CalibrateToValueViewModel : BaseViewModel
    {
        /// <summary>
        /// Limit for waitForCalibrationCompletion, which checks every 500 ms, giving about 30
        /// checks before it gives up.
        /// </summary>
        private const int _calibrationTimeoutInSeconds = 15;

        private readonly SensorResponse _sensor;
        private readonly ISensorReadingsUpdater _sensorReadingsUpdater;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IControllerService _controllerService;
        private readonly IAlertHandler _alertHandler;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly string _moduleSerialNumber;
        private readonly string _controllerDeviceId;
        private string _currentReading;
        private int _calibrationValue;
        private string _calibrationValueSuffix;
        private bool _isUpdating;
        private bool _isComplete;
        /// <summary>
        /// Stamp sent with the last calibrate call, and the stamp from the latest matching reading;
        /// the latter is null until a reading supplies one, and null never equals the sent stamp.
        /// </summary>
        private ushort _calibrationTimestamp;
        private ushort? _controllerCalibrationTimestamp;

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

        public string CurrentReading
        {
            get => _currentReading;
            set
            {
                if (_currentReading == value)
                    return;
                _currentReading = value;
                OnPropertyChanged(nameof(CurrentReading));
            }
        }

        public int CalibrationValue
        {
            get => _calibrationValue;
            set
            {
                if (_calibrationValue == value)
                    return;
                _calibrationValue = value;
                OnPropertyChanged(nameof(CalibrationValue));
            }
        }

        public string CalibrationValueSuffix
        {
            get => _calibrationValueSuffix;
            set
            {
                if (_calibrationValueSuffix == value)
                    return;
                _calibrationValueSuffix = value;
                OnPropertyChanged(nameof(CalibrationValueSuffix));
            }
        }

        public AsyncCommand UpdateSensorCommand { get; }

        public CalibrateToValueViewModel(string controllerDeviceId, string moduleSerialNumber, SensorResponse sensor,
            ISensorReadingsUpdater sensorReadingsUpdater, ICloudApiClient cloudApiClient,
            IControllerService controllerService,
            IAlertHandler alertHandler,
            ISensorReadingFormatter sensorReadingFormatter = null,
            ISensorReadingConverter sensorReadingConverter = null)
        {
            _controllerDeviceId = controllerDeviceId;
            _moduleSerialNumber = moduleSerialNumber;
            _sensor = sensor;
            _sensorReadingsUpdater = sensorReadingsUpdater;
            _cloudApiClient = cloudApiClient;
            _controllerService = controllerService;
            _alertHandler = alertHandler;

            _sensorReadingFormatter = sensorReadingFormatter;

            // An ORP sensor with no stored value defaults to 400; every other sensor takes its
            // stored value or 0, with the int cast dropping any fractional part.
            if (!sensor.CalibrationValue.HasValue && sensor.ParticleSensor == ParticleSensor.OxidationReductionPotential)
                _calibrationValue = 400;
            else
                _calibrationValue = (int) (sensor.CalibrationValue ?? default);

            // Without a converter the suffix stays null.
            _calibrationValueSuffix = sensorReadingConverter?.GetSuffix(sensor.ParticleSensor);

            UpdateSensorCommand = new AsyncCommand(updateSensor);
        }

        public void Start()
        {
            _sensorReadingsUpdater.SensorReadingsUpdated += sensorReadingsUpdater_OnSensorReadingsUpdated;
            _sensorReadingsUpdater.EnableBypassDatabase = true;
        }

        public void Stop()
        {
            _sensorReadingsUpdater.EnableBypassDatabase = false;
            _sensorReadingsUpdater.SensorReadingsUpdated -= sensorReadingsUpdater_OnSensorReadingsUpdated;
        }

        private async Task completeCalibrationUpdate()
        {
            try
            {
                var updatedSensor = new Sensor
                {
                    ModuleId = _sensor.ModuleId,
                    Name = _sensor.Name,
                    ParticleSensor = _sensor.ParticleSensor,
                    CalibrationSlope = 1,
                    CalibrationIntercept = 0,
                    CalibrationValue = _calibrationValue
                };

                await _cloudApiClient.PutSensor(_sensor.Guid, updatedSensor);

                // The local copy changes only after the PUT succeeds, so a failure leaves it as it
                // was.
                _sensor.CalibrationSlope = 1;
                _sensor.CalibrationIntercept = 0;
                _sensor.CalibrationValue = _calibrationValue;
            }
            catch (Exception e)
            {
                // Shows the exception and clears IsUpdating, but IsComplete stays false.
                await _alertHandler.DisplayAlert(e);
                IsUpdating = false;
                return;
            }

            IsUpdating = false;
            IsComplete = true;
        }

        private void sensorReadingsUpdater_OnSensorReadingsUpdated(object sender, Dashboard.Services.SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
        {
            // Always marshals to the main thread, so CurrentReading and the stamp are written
            // there.
            Device.BeginInvokeOnMainThread(() =>
            {
                var sensorReading = sensorReadingsUpdatedEventArgs.SensorReadings.SingleOrDefault(r =>
                    r.ModuleSerialNumber == _moduleSerialNumber &&
                    r.ParticleSensor == _sensor.ParticleSensor &&
                    r.SensorSerialNumber == _sensor.SerialNumber);

                if (sensorReading == null)
                    return;

                // Falls back to the raw reading's ToString when no formatter was supplied or it
                // returns null.
                CurrentReading = _sensorReadingFormatter?.ConvertAndFormat(sensorReading.CurrentReading, _sensor.ParticleSensor)
                    ?? sensorReading.CurrentReading.ToString();
                // Overwritten on every matching reading, so only the latest stamp counts during
                // the wait.
                _controllerCalibrationTimestamp = sensorReading.CalibrationTimestamp;
            });
        }

        private async Task updateSensor()
        {
            IsUpdating = true;

            // True means failure: the alert has already been shown and IsUpdating reset, so
            // nothing is left to do here.
            if (await sendCalibrationToController())
                return;

            if (await waitForCalibrationCompletion())
            {
                await completeCalibrationUpdate();
                return;
            }

            // Reached only on timeout, when no reading echoed the stamp within 15 seconds.
            IsUpdating = false;

            await _alertHandler.DisplayAlert(ErrorMessages.CalibrateToValueFailed);
        }

        private async Task<bool> sendCalibrationToController()
        {
            // Seconds since midnight, truncated by the ushort cast; 09:30:15 gives 34215.
            _calibrationTimestamp = (ushort) DateTime.Now.TimeOfDay.TotalSeconds;

            // 0 and 65535 are replaced by 1, so the stamp sent is never either of those values.
            if (_calibrationTimestamp == 0 || _calibrationTimestamp == ushort.MaxValue)
                _calibrationTimestamp = 1;

            try
            {
                // Comma-separated payload in a fixed order: module serial, numeric sensor type,
                // target value, stamp.
                var functionData = $"{_moduleSerialNumber},{(int) _sensor.ParticleSensor},{_calibrationValue},{_calibrationTimestamp}";
                await _controllerService.PostFunctionCall(_controllerDeviceId, "calibrate", functionData);
            }
            catch (Exception)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed);

                IsUpdating = false;
                return true;
            }

            return false;
        }

        private async Task<bool> waitForCalibrationCompletion()
        {
            var timeoutTime = DateTime.Now.AddSeconds(_calibrationTimeoutInSeconds);

            while (DateTime.Now < timeoutTime)
            {
                // A reading carrying the sent stamp is taken as the controller's confirmation and
                // leads to saving the calibration.
                if (_controllerCalibrationTimestamp == _calibrationTimestamp)
                    return true;

                // Yields for 500 ms so reading events can update the stamp between checks.
                await Task.Delay(500);
            }

            return false;
        }
    }
}
