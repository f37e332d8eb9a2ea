/*
 * Drives a sensor calibration screen. It picks a unit and a calibration type from the sensor type,
 * shows live readings for this one sensor, and sends the user's reference value to the cloud API.
 * Single-step sensors send one call. Multi-step sensors (pH, analog scale, TDS, scale) send two
 * calls on the first lock and a third on the second. Start must run for readings to arrive, and
 * Stop removes the handler again. Initialise resets the screen after construction, after a
 * finished calibration and after a reset.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Modules.ViewModels
{
    class CalibrateNorrorexViewModel : BaseViewModel
    {    
        /// <summary>
        /// Screen stage for multi-step calibration; single-step sensors stay at Step1 throughout,
        /// because only the multi-step branch of Calibrate changes Step.
        /// </summary>
        public enum UIStep
        {
            Step1,
            Step2
        }
        
        readonly SensorResponse _sensor;
        
        readonly ISensorReadingsUpdater _sensorReadingsUpdater;
        readonly ICloudApiClient _cloudApiClient;
        readonly IAlertHandler _alertHandler;
        readonly ISensorReadingFormatter _sensorReadingFormatter;
        /// <summary>
        /// Used with the sensor's ParticleSensor and SerialNumber to pick this sensor's reading out
        /// of each update batch.
        /// </summary>
        readonly string _moduleSerialNumber;
        
        private string _currentReading;
        private string _uomString;
        private bool _isBusy;
        private bool _isMultiStep;
        private string _title;
        private string _calibrateButtonText;
        /// <summary>
        /// Raw text from the entry field; Calibrate parses it, and it is cleared after a successful
        /// first lock and by every Initialise.
        /// </summary>
        private string _calibrationValue = "";
        /// <summary>
        /// Chosen in Initialise from the sensor type and sent with every calibrate and reset call;
        /// sensor types whose case sets nothing leave it at its previous value.
        /// </summary>
        CalibrationType _calibrationType;

        UIStep _step;

        /// <summary>
        /// True for the length of Calibrate and Reset; the setter also notifies IsNotBusy, which
        /// has no backing field and would otherwise never refresh in bindings.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;

                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        public bool IsNotBusy => !IsBusy;

        /// <summary>
        /// Null when the sensor type has no calibration unit; UOMString is derived from it in
        /// Initialise.
        /// </summary>
        UnitOfMeasure? _uom;

        public string UOMString
        {
            get => _uomString;
            set
            {
                if (_uomString == value)
                    return;

                _uomString = value;
                OnPropertyChanged(nameof(UOMString));
            }
        }

        public bool IsMultiStep
        {
            get => _isMultiStep;
            set
            {
                if (_isMultiStep == value)
                    return;

                _isMultiStep = value;
                OnPropertyChanged(nameof(IsMultiStep));
            }

        }

        public UIStep Step
        {
            get => _step;
            set
            {
                if (_step == value)
                    return;

                _step = value;
                OnPropertyChanged(nameof(Step));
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

        public string Title
        {
            get=>_title;
            set
            {
                if (_title == value)
                    return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string CalibrateButtonText
        {
            get=>_calibrateButtonText;
            set
            {
                if (_calibrateButtonText == value)
                    return;

                _calibrateButtonText = value;
                OnPropertyChanged(nameof(CalibrateButtonText));
            }
        }

        public string CalibrationValue
        {
            get=>_calibrationValue;
            set
            {
                if (_calibrationValue == value)
                    return;

                _calibrationValue = value;
                OnPropertyChanged(nameof(CalibrationValue));
            }
        }

        public AsyncCommand CalibrateCommand { get; }
        public AsyncCommand ResetCommand { get; }

        public CalibrateNorrorexViewModel(
            string moduleSerialNumber,
            SensorResponse sensor,
            ISensorReadingsUpdater sensorReadingsUpdater,
            ICloudApiClient cloudApiClient,
            IAlertHandler alertHandler,
            ISensorReadingFormatter sensorReadingFormatter = default,
            ISensorReadingConverter sensorReadingConverter = default)
        {
            _moduleSerialNumber = moduleSerialNumber;
            _sensor = sensor;
            _sensorReadingsUpdater = sensorReadingsUpdater;
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
            _sensorReadingFormatter = sensorReadingFormatter;
            
            Initialise();

            CalibrateCommand = new AsyncCommand(Calibrate);
            ResetCommand = new AsyncCommand(Reset);
        }

        /// <summary>
        /// Subscribes to live readings and sets EnableBypassDatabase on the shared updater; Stop
        /// undoes both, so each Start needs a matching Stop or the handler is attached twice.
        /// </summary>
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

        /// <summary>
        /// Resets every bound value to the Step1 state and derives the unit and calibration type
        /// again from the sensor; nothing here calls the cloud API.
        /// </summary>
        void Initialise()
        {
            IsBusy = false;
            IsMultiStep = false;
            
            Step = UIStep.Step1;

            CurrentReading = "";

            CalibrationValue = "";

            var applicationService = App.ApplicationService;

            _uom = null;
            
            
            // Without a sensor type or an application service no case runs, so the unit stays null
            // and UOMString ends up empty.
            if (_sensor?.SensorType is { } && applicationService != null)
            {
                switch (_sensor.SensorType.Value)
                {
                    case SensorType.WaterLevel:
                    case SensorType.InsideRelativeHumidity:
                        break;
                    case SensorType.Ph:
                        _uom = UnitOfMeasure.ph;
                        _calibrationType = CalibrationType.Ph;
                        IsMultiStep = true;
                        break;
                    case SensorType.InsideTemperature:
                    case SensorType.WaterTemperature:
                        _uom = applicationService.TemperatureUnitOfMeasure;
                        _calibrationType = CalibrationType.Temperature;
                        break;
                    case SensorType.LightLevel:
                        _uom = applicationService.LightLevelUnitOfMeasure;
                        _calibrationType = CalibrationType.LightLevel;
                        break;
                    case SensorType.Ec:
                        _uom = UnitOfMeasure.ds;
                        _calibrationType = CalibrationType.EC;
                        break;
                    case SensorType.Orp:
                        _uom = UnitOfMeasure.mv;
                        _calibrationType = CalibrationType.ORP;
                        break;
                    case SensorType.AnalogScale:
                        // Analog scale takes its unit straight from the sensor and may be null,
                        // while Scale below falls back to lb when the sensor has none.
                        _uom = _sensor.CalibrationUnitOfMeasure;
                        IsMultiStep = true;
                        _calibrationType = CalibrationType.AnalogScale;
                        break;
                    case SensorType.Tds:
                        _uom = applicationService.TdsUnitOfMeasure;
                        IsMultiStep = true;
                        _calibrationType = CalibrationType.Tds;
                        break;
                    case SensorType.Scale:
                        _uom = (_sensor.CalibrationUnitOfMeasure == null)? UnitOfMeasure.lb : _sensor.CalibrationUnitOfMeasure;
                        IsMultiStep = true;
                        _calibrationType = CalibrationType.Scale;
                        break;
                    case SensorType.Co2:
                        break;
                    case SensorType.NpkConfiguration:
                        break;
                    case SensorType.NpkReading:
                        break;
                }
            }
            
            
            // Uses the unit's suffix when it has one; a blank suffix for a known unit falls back
            // to a space plus the enum name, so an mv unit with no suffix would show " mv".
            UOMString = _uom?.GetSuffix() ?? "";

            if (string.IsNullOrWhiteSpace(UOMString) && _uom.HasValue)
                UOMString = " " + Enum.GetName(typeof(UnitOfMeasure), _uom.Value);

            UpdateTitleAndButton();

            // A null property name is the INotifyPropertyChanged convention for all properties, so
            // every binding refreshes after the reset.
            OnPropertyChanged(null);
        }

        void UpdateTitleAndButton()
        {
            // Single-step sensors always get the reference-entry prompt whatever Step holds; only
            // multi-step text follows Step.
            if (IsMultiStep)
            {
                switch (Step)
                {
                    case UIStep.Step1:
                        Title = "Place your probe into the first calibration solution, verify a reading below, and hit Lock step 1 when the measured reading is stable.";
                        CalibrateButtonText = "Lock Step 1";
                        break;
                    case UIStep.Step2:
                        Title = "Place your probe into the second calibration solution, verify a reading below, and hit Lock step 2 when the measured reading is stable.";
                        CalibrateButtonText = "Lock Step 2";
                        break;
                    default:
                        Title = "";
                        CalibrateButtonText = "Calibrate Sensor";
                        break;
                }
            }
            else
            {
                Title = "Enter the reading from the reference source into the field below";
                CalibrateButtonText = "Calibrate Sensor";
            }
        }

        async Task Calibrate()
        {
            try
            {
                IsBusy = true;

                var appService = App.ApplicationService;

                // Convert.ToDecimal parses with the current culture; text that fails, such as the
                // empty string, throws and is turned into null, so the user is asked for a value
                // and nothing is sent.
                decimal? newCalibationValue = 0;

                try
                {
                    newCalibationValue = Convert.ToDecimal(CalibrationValue);
                }
                catch
                {
                    newCalibationValue = null;
                }

                if (!newCalibationValue.HasValue)
                {
                    await _alertHandler.DisplayAlert("Please enter a value");
                    return;
                }

                // Worked pH example: at Step1 the user enters 7, which sends Step1 with 0 and then
                // Step2 with 7, and the screen moves to Step2; entering 4 there sends Step3 with
                // 4, shows success, and Initialise returns the screen to Step1.
                if (IsMultiStep)
                {
                    if (Step != UIStep.Step2)
                    {
                        // The first lock opens with the same Step1 call with value 0 that Reset
                        // sends, then sends the entered value as Step2; if the second call throws,
                        // the first has already gone out and Step stays at Step1.
                        await Calibrate(_sensor.Guid, _calibrationType, CalibrationStep.Step1,
                            appService.TemperatureUnitOfMeasure,
                            appService.TdsUnitOfMeasure, appService.LightLevelUnitOfMeasure,
                            appService.VpdUnitOfMeasure, 0);

                        await Calibrate(_sensor.Guid, _calibrationType, CalibrationStep.Step2,
                            appService.TemperatureUnitOfMeasure,
                            appService.TdsUnitOfMeasure, appService.LightLevelUnitOfMeasure,
                            appService.VpdUnitOfMeasure, newCalibationValue.Value);
                        
                        // Step advances only after both calls succeed, and the entry is cleared
                        // for the second solution's value.
                        Step = UIStep.Step2;
                        CalibrationValue = "";

                        UpdateTitleAndButton();
                    }
                    else
                    {
                        await Calibrate(_sensor.Guid, _calibrationType, CalibrationStep.Step3,
                            appService.TemperatureUnitOfMeasure,
                            appService.TdsUnitOfMeasure, appService.LightLevelUnitOfMeasure,
                            appService.VpdUnitOfMeasure, newCalibationValue.Value);

                        await _alertHandler.DisplayAlert("Successfully calibrated the sensor");

                        Initialise();
                    }
                }
                else
                {
                    // Single step calibration will be CalibrationStep.Step2 by default.
                    await Calibrate(_sensor.Guid, _calibrationType, CalibrationStep.Step2,
                        appService.TemperatureUnitOfMeasure,
                        appService.TdsUnitOfMeasure, appService.LightLevelUnitOfMeasure,
                        appService.VpdUnitOfMeasure, newCalibationValue.Value);

                    // Initialise runs before the success alert here, while the multi-step path
                    // shows the alert first; either way the screen is back at Step1 afterwards.
                    Initialise();
                    
                    await _alertHandler.DisplayAlert("Successfully calibrated the sensor");
                }
            }
            catch (Exception)
            {
                // Any exception from the application service or a cloud call ends here with a
                // generic message, and Step keeps whatever value it had before the failing call.
                await _alertHandler.DisplayAlert("Failed to calibrate the sensor");
            }
            finally
            {
                // Runs on every exit, including the early return for a missing value, so IsBusy
                // never stays true after a call.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pass-through to the cloud client that gives every call site the same argument order:
        /// sensor, type, step, the four app-wide units, then the value.
        /// </summary>
        async Task Calibrate(
            Guid sensorId,
            CalibrationType calibrationType,
            CalibrationStep calibrationStep,
            UnitOfMeasure tempUnitOfMeasure,
            UnitOfMeasure tdsUnitOfMeasure,
            UnitOfMeasure lightLevelUnitOfMeasure,
            UnitOfMeasure vpdUnitOfMeasure,
            decimal value)
        {
            await _cloudApiClient.Calibrate(
                sensorId,
                calibrationType,
                calibrationStep,
                tempUnitOfMeasure,
                tdsUnitOfMeasure,
                lightLevelUnitOfMeasure,
                vpdUnitOfMeasure,
                value);
        }

        /// <summary>
        /// Asks for confirmation first; only on yes does it mark busy and send a Step1 call with
        /// value 0, then run Initialise so a multi-step screen returns to Step1.
        /// </summary>
        async Task Reset()
        {
            try
            {
                var resetCalibration = await _alertHandler.Confirm("Are you sure you want to reset the calibration for this sensor?");

                if (resetCalibration)
                {
                    IsBusy = true;

                    var appService = App.ApplicationService;

                    await Calibrate(_sensor.Guid, _calibrationType, CalibrationStep.Step1,
                        appService.TemperatureUnitOfMeasure,
                        appService.TdsUnitOfMeasure, appService.LightLevelUnitOfMeasure,
                        appService.VpdUnitOfMeasure, 0);

                    Initialise();

                    await _alertHandler.DisplayAlert("Calibration was reset");
                }
            }
            catch (Exception e)
            {
                // Failures of the confirm dialog and of the cloud call both end here, and IsBusy
                // is cleared in finally whether or not it was set.
                await _alertHandler.DisplayAlert("Failed to reset the calibration");
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Raised by the shared updater; the work is moved to the main thread because it sets
        /// CurrentReading, which the view binds to.
        /// </summary>
        void sensorReadingsUpdater_OnSensorReadingsUpdated(object sender, SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Matches on module serial, particle sensor and sensor serial; no match keeps the
                // last reading shown, and more than one match makes SingleOrDefault throw.
                var sensorForUpdate = sensorReadingsUpdatedEventArgs.SensorReadings.SingleOrDefault(
                    r => r.ModuleSerialNumber == _moduleSerialNumber && r.ParticleSensor == _sensor.ParticleSensor &&
                         r.SensorSerialNumber == _sensor.SerialNumber);

                if (sensorForUpdate == null)
                {
                    return;
                }

                // Formats the raw reading with the sensor's ParticleSensor, calibration unit and
                // data-point metric before it is shown; without a formatter the raw reading is shown as text.
                CurrentReading = _sensorReadingFormatter?.ConvertAndFormat(
                        sensorForUpdate.CurrentReading,
                        _sensor.ParticleSensor,
                        _sensor?.CalibrationUnitOfMeasure,
                        _sensor?.CalibrationDataPointMetric)
                        ?? Convert.ToString(sensorForUpdate.CurrentReading);
            });
        }
    }
}
