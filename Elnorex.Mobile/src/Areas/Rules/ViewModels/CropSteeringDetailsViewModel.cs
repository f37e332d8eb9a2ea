/*
 * Backs the screen that creates or edits a crop steering program for the selected controller. The
 * constructor fills the editable fields either from the given program response or from defaults
 * based on the controller's day times, and it narrows the device and sensor lists that are
 * offered. Changing an input property, the selected devices or the display name calls
 * UpdateShotConfiguration. That method sends the current values to the cloud API for validation
 * and computed shot figures, and it merges calls that arrive while a request is still running.
 * HandleValidation maps server validation failures onto per-field error properties. Save and
 * delete go through the cloud API or the rules update service, then reload the selected
 * controller, flag the rules menu for refresh and pop the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Rules;
using Elnorex.Services.WebServices;
using Array = System.Array;
using CropSteeringProgramResponse = Elnorex.Models.Api.CropSteeringProgramResponse;
using CropSteeringProgramRequest = Elnorex.Models.Api.CropSteeringProgramRequest;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    /// <summary>
    /// Editor view model for one crop steering program. It reuses the base rule editor for the
    /// display name, active flag, devices, dosing recipe and saving state, and adds the program's
    /// own inputs, computed outputs and error texts.
    /// </summary>
    class CropSteeringDetailsViewModel : RuleDetailsViewModel
    {
        /// <summary>
        /// The program being edited, or null when creating a new one. saveCropSteering posts when
        /// this is null and puts to the program's Id otherwise. deleteCropSteeringProgram passes it
        /// to the rules update service.
        /// </summary>
        private readonly CropSteeringProgramResponse _cropSteering;
        private readonly Elnorex.Services.CloudApi.Models.Container _controller;
        /// <summary>
        /// Used only by popNavigation to leave the page after a successful save or delete.
        /// </summary>
        private readonly INavigation _navigation;
        /// <summary>
        /// Index into Sensors. It is -1 when an edited program's sensor is not in the list, because
        /// IndexOf returns -1. For a new program it keeps its default of 0, so the first listed
        /// sensor is selected if there is one.
        /// </summary>
        private int _selectedSensorIndex;
        private TimeSpan? _lightsOnTime;
        private TimeSpan? _irrigationEndTime;
        private decimal? _rampUpTarget;
        private decimal? _dryBackTarget;
        private decimal? _additionalDryBack;
        private decimal? _maintenanceDryBack;
        private int? _onePercentShotSize;
        private decimal? _rampUpShotSize;
        private decimal? _rampUpShotInterval;
        private decimal? _estimatedIrrigationEvents;
        private int? _rampUpShotSizeSeconds;
        private decimal? _estimatedRampUpWindow;
        private string _displayNameError;
        private string _sensorError;
        private string _deviceError;
        private string _lightsOnTimeError;
        private string _irrigationEndTimeError;
        private string _rampUpTargetError;
        private string _dryBackTargetError;
        private string _additionalDryBackError;
        private string _maintenanceDryBackError;
        private string _onePercentShotSizeError;
        private string _rampUpShotSizeError;
        private string _irrigationEventsError;
        private string _rampUpShotIntervalError;
        private string _generalError;
        /// <summary>
        /// True while UpdateShotConfiguration is awaiting the server, so overlapping calls are
        /// merged instead of run in parallel.
        /// </summary>
        private bool _isUpdatingShotConfiguration;
        /// <summary>
        /// Set by a call that arrives during a running update; the update then runs exactly once
        /// more when it finishes.
        /// </summary>
        private bool _requireShotConfigurartionUpdate;
        /// <summary>
        /// Active state at load time, false for a new program. Save and delete pass it to
        /// UpdateControllerIfNeeded so the base can compare it with the resulting state.
        /// </summary>
        private readonly bool _startIsActive;
        /// <summary>
        /// Controls whether HandleValidation shows server errors. It starts true only when editing,
        /// so a blank new form shows no errors until the first save attempt.
        /// </summary>
        private bool _showValidationErrors;

        /// <summary>
        /// Built once in the constructor and not changed afterwards; SelectedSensorIndex indexes
        /// into it.
        /// </summary>
        public IList<SensorResponse> Sensors { get; }

        public SensorResponse SelectedSensor
        {
            get
            {
                // Guards both a missing sensor (-1) and a stale index. The request then carries
                // Guid.Empty as the sensor id.
                if (_selectedSensorIndex == -1 || _selectedSensorIndex >= Sensors.Count)
                {
                    return null;
                }

                return Sensors[_selectedSensorIndex];
            }
        }

        public int SelectedSensorIndex
        {
            get => _selectedSensorIndex;
            set
            {
                if (_selectedSensorIndex == value)
                {
                    return;
                }

                _selectedSensorIndex = value;
                OnPropertyChanged();

                // The sensor is part of the request, so a new choice needs new shot figures and
                // validation.
                UpdateShotConfiguration();
            }
        }

        public TimeSpan? LightsOnTime
        {
            get => _lightsOnTime;
            set
            {
                // Every input setter follows the same pattern: it ignores an unchanged value,
                // raises the change notification, then asks the server for fresh shot figures and
                // validation.
                if (_lightsOnTime != value)
                {
                    _lightsOnTime = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }

        public TimeSpan? IrrigationEndTime
        {
            get => _irrigationEndTime;
            set
            {
                if (_irrigationEndTime != value)
                {
                    _irrigationEndTime = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }

        public decimal? RampUpTarget
        {
            get => _rampUpTarget;
            set
            {
                if (_rampUpTarget != value)
                {
                    _rampUpTarget = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }

        public decimal? DryBackTarget
        {
            get => _dryBackTarget;
            set
            {
                if (_dryBackTarget != value)
                {
                    _dryBackTarget = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }

        public decimal? AdditionalDryBack
        {
            get => _additionalDryBack;
            set
            {
                if (_additionalDryBack != value)
                {
                    _additionalDryBack = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }
        public int? OnePercentShotSize
        {
            get => _onePercentShotSize;
            set
            {
                if (_onePercentShotSize != value)
                {
                    _onePercentShotSize = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }

        public decimal? MaintenanceDryBack
        {
            get => _maintenanceDryBack;
            set
            {
                if (_maintenanceDryBack != value)
                {
                    _maintenanceDryBack = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }

        public decimal? RampUpShotSize
        {
            get => _rampUpShotSize;
            set
            {
                if (_rampUpShotSize != value)
                {
                    _rampUpShotSize = value;
                    OnPropertyChanged();

                    UpdateShotConfiguration();
                }
            }
        }
        /// <summary>
        /// Computed by the server and assigned in UpdateShotConfiguration. Unlike the input
        /// properties, it does not start another request.
        /// </summary>
        public int? RampUpShotSizeSeconds
        {
            get => _rampUpShotSizeSeconds;
            set
            {
                if (_rampUpShotSizeSeconds != value)
                {
                    _rampUpShotSizeSeconds = value;
                    // The suffix depends on this value, so its binding is refreshed too.
                    OnPropertyChanged(nameof(RampUpShotSizeSecondsSuffix));
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// The unit text is empty when there is no value, so the label shows nothing instead of a
        /// bare " seconds".
        /// </summary>
        public string RampUpShotSizeSecondsSuffix => RampUpShotSizeSeconds == null ? "" : @" seconds";

        public decimal? EstimatedIrrigationEvents
        {
            get => _estimatedIrrigationEvents;
            set
            {
                if (_estimatedIrrigationEvents != value)
                {
                    _estimatedIrrigationEvents = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(EstimatedIrrigationEventsString));
                }
            }
        }
        /// <summary>
        /// String.Format with a null argument gives an empty string. A value of 12.35 shows with
        /// one decimal, for example "12.4", using the current culture's separator.
        /// </summary>
        public string EstimatedIrrigationEventsString => String.Format("{0:F1}", EstimatedIrrigationEvents);

        public decimal? EstimatedRampUpWindow
        {
            get => _estimatedRampUpWindow;
            set
            {
                if (_estimatedRampUpWindow != value)
                {
                    _estimatedRampUpWindow = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(EstimatedRampUpWindowSuffix));
                    OnPropertyChanged(nameof(EstimatedRampUpWindowString));
                }
            }
        }
        /// <summary>
        /// Formatted like EstimatedIrrigationEventsString: one decimal, or empty when the estimate
        /// is null.
        /// </summary>
        public string EstimatedRampUpWindowString => String.Format("{0:F1}", EstimatedRampUpWindow);
        public string EstimatedRampUpWindowSuffix => EstimatedRampUpWindow == null ? "" : @" minutes";

        /// <summary>
        /// An input, unlike the estimates above, so it also requests a new shot configuration after
        /// notifying.
        /// </summary>
        public decimal? RampUpShotInterval
        {
            get => _rampUpShotInterval;
            set
            {
                if (_rampUpShotInterval != value)
                {
                    _rampUpShotInterval = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(RampUpShotIntervalSuffix));
                    UpdateShotConfiguration();
                }
            }
        }
        public string RampUpShotIntervalSuffix => RampUpShotInterval == null ? "" : @" minutes";

        /// <summary>
        /// Crop steering programs show no rule description lines, so both lists are empty.
        /// </summary>
        public override IEnumerable<string> Descriptions => new string[0];

        public override IEnumerable<string> OtherRuleDescriptions => new string[0];

        /// <summary>
        /// Every dependency is optional. The base receives null for its rule and false for its last
        /// flag, and this class sets up the program fields itself.
        /// </summary>
        public CropSteeringDetailsViewModel(CropSteeringProgramResponse cropSteering = null,
            IApplicationService applicationService = null,
            IRulesEvaluator rulesEvaluator = null,
            IRulesUpdateService rulesUpdateService = null,
            IAlertHandler alertHandler = null,
            INavigation navigation = null)
            : base(null, applicationService, rulesEvaluator, rulesUpdateService, alertHandler, false)
        {
            // Editing starts with errors visible; a new program hides them until a save is tried.
            _showValidationErrors = cropSteering != null;
            _cropSteering = cropSteering;
            _controller = applicationService?.SelectedController;
            _navigation = navigation;

            SaveCommand = new AsyncCommand(saveCropSteering);
            DeleteConfirmedCommand = new AsyncCommand(deleteCropSteeringProgram);


            // When cropSteering is null, the comparison is against a null id, so a recipe is
            // selected only if one has a null Id.
            SelectedDosingRecipe = DosingRecipes.FirstOrDefault(r => r.DosingRecipe.Id == cropSteering?.DosingRecipeId);

            // Preselects the program's saved devices. An id with no matching entry in Devices is
            // skipped, and only matched ids are remembered for the filter below.
            var deviceCount = cropSteering?.Devices?.Count() ?? 0;
            var selectedGuids = new HashSet<Guid>();
            if (deviceCount > 0)
            {
                foreach (var deviceId in cropSteering.Devices)
                {
                    var device = Devices.FirstOrDefault(d => d.Device?.Guid == deviceId);
                    if (device != null)
                    {
                        SelectedDevices.Add(device);
                        selectedGuids.Add(deviceId);
                    }
                }
            }

            // Offers only irrigation devices, plus any device already selected by the program, so
            // a saved non-irrigation device stays visible and can still be deselected.
            _devices = Devices?
                .Where(d => d?.Device != null 
                            && (d.Device.DeviceType.IsIrrigation() || selectedGuids.Contains(d.Device.Guid)))
                .ToList();

            RemoveHiddenDevices(Devices);

            // Offers sensors from every module that are eligible for rules and are one of the
            // seven listed particle sensor types. The program's saved sensor is always included,
            // even if it is not one of those types, so that SelectedSensorIndex can find it.
            Sensors = SelectedController.Modules
                .Where(m => m.Sensors != null)
                .SelectMany(m => m.Sensors.Where(s => s.IsEligibleForRules))
                .Where(s => s.ParticleSensor == ParticleSensor.RootZoneTemp1
                            || s.ParticleSensor == ParticleSensor.WaterElectricalConductivity
                            || s.ParticleSensor == ParticleSensor.WaterPh
                            || s.ParticleSensor == ParticleSensor.WaterTemperature
                            || s.ParticleSensor == ParticleSensor.DripRate
                            || s.ParticleSensor == ParticleSensor.DripVolume
                            || s.ParticleSensor == ParticleSensor.FlowMeter
                            || cropSteering?.SensorId == s.Guid)
                .ToArray();

            // Fields are written directly instead of through the properties so that the
            // constructor does not raise change events or start server requests.
            if (cropSteering != null)
            {
                var selectedSensor = Sensors.FirstOrDefault(s => s.Guid == cropSteering.SensorId);

                _displayName = cropSteering.Name;
                _selectedSensorIndex = Sensors.IndexOf(selectedSensor);
                _isActive = cropSteering.IsActive;
                _startIsActive = _isActive;
                _lightsOnTime = cropSteering.LightsOnTime;
                _irrigationEndTime = cropSteering.IrrigationEndTime;
                _rampUpTarget = cropSteering.RampUpTarget;
                _dryBackTarget = cropSteering.DryBackTarget;
                _additionalDryBack = cropSteering.AdditionalDryBack;
                _rampUpShotInterval = cropSteering.RampUpShotInterval;
                _maintenanceDryBack = cropSteering.MaintenanceDryBack;
                _onePercentShotSize = cropSteering.OnePercentShotSize;
                _rampUpShotSize = cropSteering.RampUpShotSize;
                // Computed figures start empty. Nothing in the constructor requests them, so they
                // appear after the first input or device change.
                _estimatedIrrigationEvents = null;
                _rampUpShotSizeSeconds = null;
                _estimatedRampUpWindow = null;                
            }
            else
            {
                // New programs start with zero targets and shot values and a maintenance dry back
                // of 1.5.
                _rampUpTarget = 0m;
                _dryBackTarget = 0m;
                _additionalDryBack = 0m;
                _rampUpShotInterval = 0m;
                _maintenanceDryBack = 1.5m;
                _onePercentShotSize = 0;
                _rampUpShotSize = 0m;

                // Lights on defaults to the controller's day start. Irrigation end defaults to one
                // hour before day end, wrapped past midnight: 18:00 gives 17:00, and 00:30 gives
                // minus 00:30, which becomes 23:30. When the controller has no day end, irrigation
                // end stays null.
                _lightsOnTime = SelectedController?.DayStartTime;
                var dayEndTime = SelectedController?.DayEndTime;
                if (dayEndTime.HasValue)
                {
                    dayEndTime = dayEndTime.Value.Add(TimeSpan.FromHours(-1));
                    if (dayEndTime.Value.TotalSeconds < 0)
                    {
                        dayEndTime = dayEndTime.Value.Add(TimeSpan.FromHours(24));
                    }
                }
                _irrigationEndTime = dayEndTime;
            }


            // Subscribed only after the constructor has filled SelectedDevices, so preselecting
            // saved devices does not trigger server requests.
            SelectedDevices.CollectionChanged += selectedDevicesOn_CollectionChanged;
        }

        /// <summary>
        /// Sends the current inputs to the cloud API, first to validate them and then to get the
        /// computed shot configuration, and publishes the three estimates. A ModelStateException
        /// from either call clears the estimates and maps the server's field errors. Any other
        /// exception only clears the estimates. Being async void, callers do not wait for it, so
        /// overlap is handled by the flags below.
        /// </summary>
        public async void UpdateShotConfiguration()
        {
            // A call that arrives during a running request only marks that another run is needed.
            // For example, three quick edits during one request lead to just one more request,
            // which uses the latest values.
            if (_isUpdatingShotConfiguration)
            {
                _requireShotConfigurartionUpdate = true;
                return;
            }

            _isUpdatingShotConfiguration = true;

            try
            {
                var cropSteeringRequest = CreateCropSteeringProgramRequest();
                // This call signals invalid input by throwing; when it throws, the shot
                // configuration request is skipped.
                await App.CloudApiClient.GetCropSteeringProgramValidation(cropSteeringRequest);

                var shotConfiguration = await App.CloudApiClient.GetShotConfiguration(cropSteeringRequest);

                EstimatedIrrigationEvents = shotConfiguration.EstimatedIrrigationEvents;
                RampUpShotSizeSeconds = shotConfiguration.RampUpShotSizeSeconds;
                EstimatedRampUpWindow = shotConfiguration.EstimatedRampUpWindow;

                // A successful round means the current inputs are valid, so any earlier error
                // texts are removed.
                ClearErrors();
            }
            catch (ModelStateException e)
            {
                EstimatedIrrigationEvents = null;
                RampUpShotSizeSeconds = null;
                EstimatedRampUpWindow = null;
                HandleValidation(e.ModelStateError);
            }
            catch (Exception)
            {
                EstimatedIrrigationEvents = null;
                RampUpShotSizeSeconds = null;
                EstimatedRampUpWindow = null;
            }
            finally
            {
                // Reset in finally so that a failed request does not block all later updates.
                _isUpdatingShotConfiguration = false;
            }

            // Checked after the busy flag is cleared, so the follow-up run actually executes
            // instead of just setting the flag again.
            if (_requireShotConfigurartionUpdate)
            {
                _requireShotConfigurartionUpdate = false;
                UpdateShotConfiguration();
            }
        }

        /// <summary>
        /// Sorts the server's model state errors into one text per field, with one message per
        /// line. Names are compared exactly and case-sensitively, and any unknown name goes to
        /// GeneralError. Every error property is reassigned at the end, so a field without a
        /// current error is cleared.
        /// </summary>
        private void HandleValidation(ModelStateError modelStateError)
        {
            // Returns without touching the error properties, so earlier texts are left unchanged
            // while errors are hidden.
            if (!_showValidationErrors)
            {
                return;
            }

            var displayNameError = new StringBuilder();
            var sensorError = new StringBuilder();
            var deviceError = new StringBuilder();
            var lightsOnTimeError = new StringBuilder();
            var irrigationEndTimeError = new StringBuilder();
            var rampUpTargetError = new StringBuilder();
            var dryBackTargetError = new StringBuilder();
            var maintenanceDryBackError = new StringBuilder();
            var onePercentShotSizeError = new StringBuilder();
            var rampUpShotSizeError = new StringBuilder();
            var additionalDryBackError = new StringBuilder();
            var irrigationEventsError = new StringBuilder();
            var rampUpShotIntervalError = new StringBuilder();
            var generalError = new StringBuilder();

            if (modelStateError?.ModelState != null)
            {
                foreach (var error in modelStateError.ModelState)
                {
                    // Entries with no messages add nothing, even to the general text.
                    if (error.Errors is null || error.Errors.Length == 0)
                    {
                        continue;
                    }

                    // Defaults to the general text; only the names matched below are routed to a
                    // field.
                    var errorBuilder = generalError;
                    if (string.Equals(error.Name, "rampUpTarget"))
                    {
                        errorBuilder = rampUpTargetError;
                    }
                    else if (string.Equals(error.Name, "dryBackTarget"))
                    {
                        errorBuilder = dryBackTargetError;
                    }
                    else if (string.Equals(error.Name, "additionalDryBack"))
                    {
                        errorBuilder = additionalDryBackError;
                    }
                    else if (string.Equals(error.Name, "maintenanceDryBack"))
                    {
                        errorBuilder = maintenanceDryBackError;
                    }
                    else if (string.Equals(error.Name, "onePercentShotSize"))
                    {
                        errorBuilder = onePercentShotSizeError;
                    }
                    else if (string.Equals(error.Name, "rampUpShotSize"))
                    {
                        errorBuilder = rampUpShotSizeError;
                    }
                    else if (string.Equals(error.Name, "rampUpShotInterval"))
                    {
                        errorBuilder = rampUpShotIntervalError;
                    }
                    else if (string.Equals(error.Name, "devices"))
                    {
                        errorBuilder = deviceError;
                    }
                    else if (string.Equals(error.Name, "name"))
                    {
                        errorBuilder = displayNameError;
                    }
                    else if (string.Equals(error.Name, "irrigationStartTime")
                             || string.Equals(error.Name, "lightsOnTime"))
                    {
                        errorBuilder = lightsOnTimeError;
                    }
                    else if (string.Equals(error.Name, "irrigationEndTime"))
                    {
                        errorBuilder = irrigationEndTimeError;
                    }

                    // Blank and whitespace-only messages are dropped, so they do not leave empty
                    // lines.
                    foreach (var message in error.Errors)
                    {
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            errorBuilder.AppendLine(message);
                        }
                    }
                }
            }

            // TrimEnd with an empty character array trims whitespace, which removes the newline
            // added after the last message.
            DisplayNameError = displayNameError.ToString().TrimEnd(Array.Empty<char>());
            SensorError = sensorError.ToString().TrimEnd(Array.Empty<char>());
            DeviceError = deviceError.ToString().TrimEnd(Array.Empty<char>());
            LightsOnTimeError = lightsOnTimeError.ToString().TrimEnd(Array.Empty<char>());
            IrrigationEndTimeError = irrigationEndTimeError.ToString().TrimEnd(Array.Empty<char>());
            RampUpTargetError = rampUpTargetError.ToString().TrimEnd(Array.Empty<char>());
            DryBackTargetError = dryBackTargetError.ToString().TrimEnd(Array.Empty<char>());
            MaintenanceDryBackError = maintenanceDryBackError.ToString().TrimEnd(Array.Empty<char>());
            OnePercentShotSizeError = onePercentShotSizeError.ToString().TrimEnd(Array.Empty<char>());
            RampUpShotSizeError = rampUpShotSizeError.ToString().TrimEnd(Array.Empty<char>());
            AdditionalDryBackError = additionalDryBackError.ToString().TrimEnd(Array.Empty<char>());
            IrrigationEventsError = irrigationEventsError.ToString().TrimEnd(Array.Empty<char>());
            RampUpShotIntervalError = rampUpShotIntervalError.ToString().TrimEnd(Array.Empty<char>());
            GeneralError = generalError.ToString().TrimEnd(Array.Empty<char>());
        }

        /// <summary>
        /// Sets every error text to empty, which also makes HasGeneralError false.
        /// </summary>
        private void ClearErrors()
        {
            DisplayNameError = "";
            SensorError = "";
            DeviceError = "";
            LightsOnTimeError = "";
            IrrigationEndTimeError = "";
            RampUpTargetError = "";
            DryBackTargetError = "";
            MaintenanceDryBackError = "";
            OnePercentShotSizeError = "";
            RampUpShotSizeError = "";
            AdditionalDryBackError = "";
            IrrigationEventsError = "";
            RampUpShotIntervalError = "";
            GeneralError = "";
        }

        /// <summary>
        /// Builds the request from the current inputs. Missing values are replaced with fixed
        /// values: maximum numbers for the targets and shot settings, TimeSpan.Zero for the times,
        /// an empty name and Guid.Empty for the sensor. Device entries without a Device are left
        /// out.
        /// </summary>
        private CropSteeringProgramRequest CreateCropSteeringProgramRequest()
        {
            return new CropSteeringProgramRequest
            {
                AdditionalDryBack = AdditionalDryBack ?? decimal.MaxValue,
                DryBackTarget = DryBackTarget ?? decimal.MaxValue,
                LightsOnTime = LightsOnTime ?? TimeSpan.Zero,
                IrrigationEndTime = IrrigationEndTime ?? TimeSpan.Zero,
                IsActive = IsActive,
                Name = DisplayName ?? "",
                RampUpTarget = RampUpTarget ?? int.MaxValue,
                MaintenanceDryBack = MaintenanceDryBack ?? decimal.MaxValue,
                OnePercentShotSize = OnePercentShotSize ?? int.MaxValue,
                RampUpShotInterval = RampUpShotInterval ?? decimal.MaxValue,
                RampUpShotSize = RampUpShotSize ?? decimal.MaxValue,
                SensorId = SelectedSensor?.Guid ?? Guid.Empty,
                RuleGroupId = SelectedRuleGroupId,
                Devices = SelectedDevices?.Where(d => d.Device != null).Select(d => d.Device.Guid).ToArray(),
                DosingRecipeId = SelectedDosingRecipeId
            };
        }

        /// <summary>
        /// Asks for confirmation and then deletes through the rules update service. It reports the
        /// active change using the load-time state, reloads the selected controller, marks the
        /// rules menu for refresh and leaves the page. On any exception it shows an alert, clears
        /// IsProcessing and stays on the page.
        /// </summary>
        private async Task deleteCropSteeringProgram()
        {
            if (!await Confirm(DialogPrompts.ConfirmDelete)) return;

            IsProcessing = true;

            try
            {
                await RulesUpdateService.DeleteCropSteeringProgram(_cropSteering);
                await UpdateControllerIfNeeded(_startIsActive, _startIsActive);
                App.ApplicationService.SelectedController =
                    await App.CloudApiClient.GetContainer(App.ApplicationService.SelectedController.Guid);
            }
            catch (Exception e)
            {
                await DisplayAlert(e);
                IsProcessing = false;
                return;
            }

            RulesMenuViewModel.ForceRefresh = true;
            await popNavigation();
        }

        /// <summary>
        /// Requires a navigation instance passed to the constructor.
        /// </summary>
        private async Task popNavigation()
        {
            await _navigation.PopAsync();
        }

        /// <summary>
        /// Requires at least one selected device and ignores presses while a save is running. It
        /// validates, then posts a new program or puts the edited one. Afterwards it clears the
        /// errors, reports the active change, reloads the controller, flags the rules menu, shows a
        /// confirmation and leaves the page. Validation failures go to the field errors, and other
        /// exceptions show an alert. IsSaving is reset in both cases.
        /// </summary>
        private async Task saveCropSteering()
        {
            if (SelectedDevices.Count <= 0)
            {
                await DisplayNoDeviceSelectedAlert();
                return;
            }

            //If "save" is pressed already then return as saving is already in process
            if (IsSaving)
            {
                return;
            }
            IsSaving = true;

            try
            {
                // From now on errors are shown, both for this save and for later automatic updates
                // on a new program.
                _showValidationErrors = true;

                var cropSteeringRequest = CreateCropSteeringProgramRequest();
                // Validates before writing; a ModelStateException here skips the post or put.
                await App.CloudApiClient.GetCropSteeringProgramValidation(cropSteeringRequest);

                if (_cropSteering == null)
                {
                    await App.CloudApiClient.PostCropSteeringProgram(cropSteeringRequest);
                }
                else
                {
                    await App.CloudApiClient.PutCropSteeringProgram(_cropSteering.Id, cropSteeringRequest);
                }

                ClearErrors();
                // Passes the load-time and current active states so the base can act on a change
                // between them.
                await UpdateControllerIfNeeded(_startIsActive, _isActive);
                App.ApplicationService.SelectedController =
                    await App.CloudApiClient.GetContainer(App.ApplicationService.SelectedController.Guid);
                RulesMenuViewModel.ForceRefresh = true;
                await DisplayRuleSavedAlert();
                await popNavigation();
            }
            catch (ModelStateException e)
            {
                HandleValidation(e.ModelStateError);
            }
            catch (Exception e)
            {
                await DisplayAlert(e);
            }

            IsSaving = false;
        }

        /// <summary>
        /// Adding or removing a device changes the request, so new figures and validation are
        /// requested.
        /// </summary>
        private void selectedDevicesOn_CollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            UpdateShotConfiguration();
        }

        /// <summary>
        /// The name is sent with the request, so a rename also triggers a new validation.
        /// </summary>
        protected override void OnDisplayNameChanged()
        {
            base.OnDisplayNameChanged();
            UpdateShotConfiguration();
        }

        /// <summary>
        /// Each error property raises a change only when its text differs. Setting an empty string
        /// hides the message in the bound view.
        /// </summary>
        public string DisplayNameError
        {
            get => _displayNameError;
            set
            {
                if (_displayNameError != value)
                {
                    _displayNameError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SensorError
        {
            get => _sensorError;
            set
            {
                if (_sensorError != value)
                {
                    _sensorError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string DeviceError
        {
            get => _deviceError;
            set
            {
                if (_deviceError != value)
                {
                    _deviceError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string LightsOnTimeError
        {
            get => _lightsOnTimeError;
            set
            {
                if (_lightsOnTimeError != value)
                {
                    _lightsOnTimeError = value;
                    OnPropertyChanged();
                }
            }
        }
        public string IrrigationEndTimeError
        {
            get => _irrigationEndTimeError;
            set
            {
                if (_irrigationEndTimeError != value)
                {
                    _irrigationEndTimeError = value;
                    OnPropertyChanged();
                }
            }
        }
        public string RampUpTargetError
        {
            get => _rampUpTargetError;
            set
            {
                if (_rampUpTargetError != value)
                {
                    _rampUpTargetError = value;
                    OnPropertyChanged();
                }
            }
        }
        public string DryBackTargetError
        {
            get => _dryBackTargetError;
            set
            {
                if (_dryBackTargetError != value)
                {
                    _dryBackTargetError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string MaintenanceDryBackError
        {
            get => _maintenanceDryBackError;
            set
            {
                if (_maintenanceDryBackError != value)
                {
                    _maintenanceDryBackError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string OnePercentShotSizeError
        {
            get => _onePercentShotSizeError;
            set
            {
                if (_onePercentShotSizeError != value)
                {
                    _onePercentShotSizeError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string RampUpShotSizeError
        {
            get => _rampUpShotSizeError;
            set
            {
                if (_rampUpShotSizeError != value)
                {
                    _rampUpShotSizeError = value;
                    OnPropertyChanged();
                }
            }
        }
        public string AdditionalDryBackError
        {
            get => _additionalDryBackError;
            set
            {
                if (_additionalDryBackError != value)
                {
                    _additionalDryBackError = value;
                    OnPropertyChanged();
                }
            }
        }
        public string IrrigationEventsError
        {
            get => _irrigationEventsError;
            set
            {
                if (_irrigationEventsError != value)
                {
                    _irrigationEventsError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string RampUpShotIntervalError
        {
            get => _rampUpShotIntervalError;
            set
            {
                if (_rampUpShotIntervalError != value)
                {
                    _rampUpShotIntervalError = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GeneralError
        {
            get => _generalError;
            set
            {
                if (_generalError != value)
                {
                    _generalError = value;
                    OnPropertyChanged();
                    // HasGeneralError is derived from this text, so its binding is refreshed as
                    // well.
                    OnPropertyChanged(nameof(HasGeneralError));
                }
            }
        }

        /// <summary>
        /// True only when the general text has visible characters.
        /// </summary>
        public bool HasGeneralError => !string.IsNullOrWhiteSpace(GeneralError);
    }
}
