/*
 * Drives the settings screen for the currently selected controller. The constructor copies the
 * controller's stored values into bindable properties, and the user edits them. On save, the
 * values go to the rules update service as one ContainerSettings object, are written back onto the
 * in-memory controller, and the page is popped. Firmware state comes from
 * setFirmwareUpdateProperties, which reduces the controller-level options and the per-module
 * metadata to one of three states: up to date, in process or available. updateFirmware requests
 * the latest firmware per device and then polls the cloud API until no update is reported pending.
 * Deleting asks for confirmation, removes the controller through the modules service, broadcasts a
 * message and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Constants;
using Elnorex.Models.Api;
using Elnorex.Models.Api.v2;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using ContainerSettings = Elnorex.Models.Api.ContainerSettings;
using Container = Elnorex.Services.CloudApi.Models.Container;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    /// <summary>
    /// Bound to the controller profile page. The inherited DeletableView supplies IsProcessing and
    /// DeleteConfirmedCommand, which this class wires to deleteController.
    /// </summary>
    internal class ControllerProfileViewModel : DeletableView
    {
        private readonly IRulesUpdateService _rulesUpdateService;
        private readonly IApplicationService _applicationService;
        private readonly ITimeZoneService _timeZoneService;
        private readonly ISensorReadingConverter _sensorReadingConverter;
        private readonly IAlertHandler _alertHandler;
        private readonly INavigation _navigation;
        private readonly IModulesService _modulesService;
        private readonly ICloudApiClient _cloudApiClient;
        /// <summary>
        /// Product types of the controller's modules plus those listed in its metadata, computed
        /// once in the constructor. The visibility properties for day range and LED settings test
        /// this array.
        /// </summary>
        private readonly ProductType[] _productTypes;

        private string _deviceName;
        private Country _selectedCountry;
        private IList<string> _timeZoneIds;
        private string _selectedTimeZoneId;
        private TimeSpan _dayStartTime;
        private TimeSpan _dayEndTime;
        private decimal _shutdownTemperature;
        private int _selectedLedDayNightOptionIndex;
        private byte _ledBrightness;
        private bool _isSaving;
        private bool _enableAnalogLightingOverride;
        private TimeSpan? _nutrientDosingRunTime;
        private TimeSpan? _nutrientDosingWaitTime;
        private string _firmwareUpdateMessage;
        private bool _firmwareUpdateAvailable;
        private bool _firmwareUpdateInProcess;
        private bool _firmwareIsUpToDate;
        private AsyncCommand _updateFirmwareCommand;

        /// <summary>
        /// Each read copies the application service's countries into a new list.
        /// </summary>
        public IList<Country> Countries => _applicationService.Countries.ToList();

        /// <summary>
        /// The picker index chosen from this list is cast straight to DayNightOption in
        /// saveSettings, so the description order must follow the enum's numeric values.
        /// </summary>
        public IList<string> DayNightOptions => DayNightOptionExtensions.GetDescriptions(false);

        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (_deviceName == value)
                    return;
                _deviceName = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSerialNumbers { get; }
        public string SerialNumbers { get; }

        public Country SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                // Only a real change reaches the reset below. Because the constructor writes the
                // backing fields directly, loading the page does not replace the stored time zone
                // with the country's first one.
                if (value == _selectedCountry)
                    return;
                _selectedCountry = value;
                OnPropertyChanged();
                // Picking another country reloads the zone list and selects its first entry. If
                // the list is empty, SelectedTimeZoneId becomes null and saveSettings then refuses
                // to save.
                TimeZoneIds = _timeZoneService.GetTimeZoneIdsForCountry(_selectedCountry);
                SelectedTimeZoneId = TimeZoneIds.FirstOrDefault();
            }
        }

        public IList<string> TimeZoneIds
        {
            get => _timeZoneIds;
            set
            {
                // Equals on two list objects is only true for the same instance, unless their type
                // overrides it, so a fresh list with identical contents still raises a change.
                if (Equals(value, _timeZoneIds))
                    return;
                _timeZoneIds = value;
                OnPropertyChanged();
            }
        }

        public string SelectedTimeZoneId
        {
            get => _selectedTimeZoneId;
            set
            {
                if (_selectedTimeZoneId == value)
                    return;
                _selectedTimeZoneId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True if at least one of the controller's product types supports day range settings,
        /// which decides whether the start and end time fields are shown.
        /// </summary>
        public bool DayRangeIsVisible => _productTypes.Any(s => s.SupportsDayRangeSettings());

        public TimeSpan DayStartTime
        {
            get => _dayStartTime;
            set
            {
                if (_dayStartTime == value)
                    return;
                _dayStartTime = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan DayEndTime
        {
            get => _dayEndTime;
            set
            {
                if (_dayEndTime == value)
                    return;
                _dayEndTime = value;
                OnPropertyChanged();
            }
        }

        public decimal ShutdownTemperature
        {
            get => _shutdownTemperature;
            set
            {
                if (_shutdownTemperature == value)
                    return;
                _shutdownTemperature = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The unit suffix comes from the sensor reading converter, so the shutdown temperature is
        /// labelled in whatever temperature unit that converter is set to.
        /// </summary>
        public string ShutdownTemperatureSuffix => _sensorReadingConverter.GetSuffix(ParticleSensor.Temperature);

        public bool LedSettingsAreVisible => _productTypes.Any(s => s.SupportsLedSettings());

        public byte LedBrightness
        {
            get => _ledBrightness;
            set
            {
                if (value == _ledBrightness)
                    return;
                _ledBrightness = value;
                OnPropertyChanged();
            }
        }

        public int SelectedLedDayNightOptionIndex
        {
            get => _selectedLedDayNightOptionIndex;
            set
            {
                if (_selectedLedDayNightOptionIndex == value)
                    return;
                _selectedLedDayNightOptionIndex = value;
                OnPropertyChanged();
            }
        }

        public bool EnableAnalogLightingOverride
        {
            get => _enableAnalogLightingOverride;
            set
            {
                if (_enableAnalogLightingOverride == value)
                    return;
                _enableAnalogLightingOverride = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The null-conditional chain collapses to false when there is no service, no selected
        /// controller or no module list. It is true only when some module is a
        /// ConixLightController.
        /// </summary>
        public bool EnableAnalogLightingOverrideIsVisible => _applicationService?.SelectedController?.Modules?.Any(m => m.ProductType == ProductType.ConixLightController) == true;

        /// <summary>
        /// Set to true by setFirmwareUpdateProperties once it has usable firmware data. It raises
        /// no change notification of its own.
        /// </summary>
        public bool FirmwareUpdateVisible { get; private set; }

        public bool FirmwareUpdateAvailable
        {
            get => _firmwareUpdateAvailable;
            set
            {
                if (value == _firmwareUpdateAvailable)
                    return;
                _firmwareUpdateAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool FirmwareUpdateInProcess
        {
            get => _firmwareUpdateInProcess;
            set
            {
                if (value == _firmwareUpdateInProcess)
                    return;
                _firmwareUpdateInProcess = value;
                OnPropertyChanged();
            }
        }

        public bool FirmwareIsUpToDate
        {
            get => _firmwareIsUpToDate;
            private set
            {
                if (value == _firmwareIsUpToDate)
                    return;
                _firmwareIsUpToDate = value;
                OnPropertyChanged();
            }
        }

        public string FirmwareUpdateMessage
        {
            get => _firmwareUpdateMessage;
            private set
            {
                if (value == _firmwareUpdateMessage)
                    return;
                _firmwareUpdateMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds a command only in the "update available" state. setFirmwareUpdateProperties sets
        /// it to null in the other two states.
        /// </summary>
        public AsyncCommand UpdateFirmwareCommand
        {
            get => _updateFirmwareCommand;
            set
            {
                if (Equals(value, _updateFirmwareCommand))
                    return;
                _updateFirmwareCommand = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan? NutrientDosingRunTime
        {
            get => _nutrientDosingRunTime;
            set
            {
                if (_nutrientDosingRunTime == value)
                    return;
                _nutrientDosingRunTime = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan? NutrientDosingWaitTime
        {
            get => _nutrientDosingWaitTime;
            set
            {
                if (_nutrientDosingWaitTime == value)
                    return;
                _nutrientDosingWaitTime = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shown when any module of the selected controller has a device of type DosingPump.
        /// </summary>
        public bool NutrientDosingIsVisible => getNutrientDosingIsVisible();

        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        /// <summary>
        /// Delay in milliseconds between firmware status requests while polling. The default is
        /// 5000.
        /// </summary>
        private readonly int _refreshFirmwareOptionsPeriod;
        /// <summary>
        /// When true, updateControllerFirmware skips asking the user to confirm an upgrade warning.
        /// </summary>
        private readonly bool _isNewRegistration;

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (value == _isSaving)
                    return;
                _isSaving = value;
                OnPropertyChanged();
                // The toolbar text is derived from _isSaving, so it has to be re-announced
                // whenever the saving state flips.
                OnPropertyChanged(nameof(SaveToolbarItemText));
            }
        }

        public string SaveToolbarItemText => _isSaving ? "Saving..." : "Save";

        public AsyncCommand SaveCommand { get; }

        public bool WillProceedToFinishHardwarePages { get; private set; }

        /// <summary>
        /// Index 0 is Fahrenheit and index 1 is Celsius. saveSettings maps the selected index back
        /// using this same order. The entries are enum ToString names, and the constructor looks
        /// the controller's unit up with the same conversion.
        /// </summary>
        public IList<string> TemperatureUnits => new string[2]
        {
            UnitOfMeasure.Temperature_FahrenheitDegree.ToString(),
            UnitOfMeasure.Temperature_CelsiusDegree.ToString(),
        };

        /// <summary>
        /// Index 0 is whole salt equivalent and index 1 is parts per million. These entries use
        /// ToDescription, so the constructor's lookup uses ToDescription as well.
        /// </summary>
        public IList<string> TdsUnits => new string[2]
        {
            UnitOfMeasure.TotalDissolvedSolids_WholeSaltEquivalent.ToDescription(),
            UnitOfMeasure.TotalDissolvedSolids_ParsPerMillion.ToDescription(),
        };

        /// <summary>
        /// True when the controller already carries a TDS unit. Only then does saveSettings send a
        /// TDS unit at all.
        /// </summary>
        public bool HasTdsUOM { get; private set; }

        public bool HasTempUOM { get; private set; }

        private int _selectedIndexTdsUOM;
        public int SelectedIndexTdsUOM
        {
            get => _selectedIndexTdsUOM;
            set
            {
                if (_selectedIndexTdsUOM != value)
                {
                    _selectedIndexTdsUOM = value;
                    OnPropertyChanged(nameof(SelectedIndexTdsUOM));
                }
            }
        }

        private int _selectedIndexTempUOM;
        public int SelectedIndexTempUOM
        {
            get => _selectedIndexTempUOM;
            set
            {
                if (_selectedIndexTempUOM != value)
                {
                    _selectedIndexTempUOM = value;
                    OnPropertyChanged(nameof(SelectedIndexTempUOM));
                }
            }
        }

        /// <summary>
        /// If no controller is selected, the constructor returns after storing the services.
        /// Product types, field values, SaveCommand and DeleteConfirmedCommand are then left unset.
        /// The modules service and cloud client default to null, and only the delete and firmware
        /// paths use them.
        /// </summary>
        public ControllerProfileViewModel(
            IApplicationService applicationService,
            ITimeZoneService timeZoneService,
            ISensorReadingConverter sensorReadingConverter,
            IRulesUpdateService rulesUpdateService,
            IAlertHandler alertHandler,
            INavigation navigation,
            IModulesService modulesService = null,
            ICloudApiClient cloudApiClient = null,
            int refreshFirmwareOptionsPeriod = 5000,
            bool isNewRegistration = false,
            bool beginFirmwareUpdate = false,
            bool willProceedToFinishHardwarePages = false)
        {
            WillProceedToFinishHardwarePages = willProceedToFinishHardwarePages;

            _applicationService = applicationService;
            _timeZoneService = timeZoneService;
            _sensorReadingConverter = sensorReadingConverter;
            _rulesUpdateService = rulesUpdateService;
            _alertHandler = alertHandler;
            _navigation = navigation;
            _modulesService = modulesService;
            _cloudApiClient = cloudApiClient;

            var controller = _applicationService.SelectedController;

            if (controller == null)
            {
                return;
            }

            HasTdsUOM = controller.TdsUnitOfMeasure.HasValue;
            // IndexOf returns -1 when the controller has no unit or its description is not in the
            // list. saveSettings ignores any index other than 0 or 1, so the unit stays unsent.
            SelectedIndexTdsUOM = TdsUnits.IndexOf(controller.TdsUnitOfMeasure?.ToDescription() ?? "");

            HasTempUOM = controller.TempUnitOfMeasure.HasValue;
            SelectedIndexTempUOM = TemperatureUnits.IndexOf(controller.TempUnitOfMeasure?.ToString() ?? "");

            _productTypes = getControllerProductTypes(controller).ToArray();
            _deviceName = controller.Name;
            var deviceIds = controller.GetDeviceIds();
            // Device ids are joined with commas, for example ["A1","B2"] becomes "A1,B2". A null
            // or empty array gives an empty string.
            SerialNumbers = deviceIds?.Length > 0 ? string.Join(",", deviceIds) : "";
            ShowSerialNumbers = !controller.IsRoom;
            _selectedCountry = getCountry(controller.CountryCode);
            _timeZoneIds = _timeZoneService.GetTimeZoneIdsForCountry(_selectedCountry);
            // The asynchronous lookup is blocked on with Result, because a constructor cannot
            // await it. It receives the stored zone id, the country and the stored UTC offset.
            _selectedTimeZoneId = _timeZoneService.FindTimeZoneId(controller.TimeZoneId, _selectedCountry, controller.TimeZoneOffset).Result;
            _dayStartTime = controller.DayStartTime;
            _dayEndTime = controller.DayEndTime;
            // A missing shutdown temperature is shown and later saved as 0.
            _shutdownTemperature = controller.ShutdownTemperature ?? 0;
            _ledBrightness = controller.LedBrightness;
            // The stored option's numeric value doubles as the picker index into DayNightOptions.
            _selectedLedDayNightOptionIndex = (int)controller.LedDayNightOption;
            _enableAnalogLightingOverride = controller.EnableAnalogLightingOverride;
            _nutrientDosingRunTime = controller.NutrientDosingRunTime;
            _nutrientDosingWaitTime = controller.NutrientDosingWaitTime;
            // Sets the initial firmware display from the stored options and metadata before any
            // request to the cloud API.
            setFirmwareUpdateProperties(controller.FirmwareOptions, controller.ControllerMetadata);
            _refreshFirmwareOptionsPeriod = refreshFirmwareOptionsPeriod;
            _isNewRegistration = isNewRegistration;
            // Neither task is awaited, so the constructor finishes while polling or the update
            // runs on. A pending update takes priority over beginFirmwareUpdate. Both paths catch
            // their own exceptions and show them as alerts.
            if (controller.FirmwareOptions.LatestFirmwareUpdateIsPending.GetValueOrDefault())
                pollForCompletedFirmwareUpdateAndAlert();
            else if (beginFirmwareUpdate)
                updateFirmware();
            SaveCommand = new AsyncCommand(saveSettings);
            DeleteConfirmedCommand = new AsyncCommand(deleteController);
        }

        /// <summary>
        /// Declining the confirmation does nothing. If the delete fails, the error is shown,
        /// IsProcessing is cleared and the page stays open.
        /// </summary>
        private async Task deleteController()
        {
            if (!await _alertHandler.Confirm(DialogPrompts.ConfirmDeleteController))
            {
                return;
            }

            IsProcessing = true;

            try
            {
                await _modulesService.DeleteController(_applicationService.SelectedController);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
                IsProcessing = false;
                return;
            }


            // The update message and the pop run only after the delete call completes without
            // throwing.
            _applicationService.SendMessage(this, "CurrentControllerUpdated");

            await _navigation.PopAsync();
        }

        /// <summary>
        /// Merges module product types with metadata product types, skipping duplicates. A metadata
        /// entry with a null ProductType adds default(ProductType). For example, modules [A, B]
        /// with metadata [B, null] gives [A, B, default].
        /// </summary>
        private static List<ProductType> getControllerProductTypes(Container controller)
        {
            var productTypes = controller.ControllerModules.Select(m => m.ProductType).ToList();

            if (controller.ControllerMetadata == null)
            {
                return productTypes;
            }

            foreach (var controllerMetadataResponse in controller.ControllerMetadata)
            {
                var productType = controllerMetadataResponse.ProductType ?? default;

                if (!productTypes.Contains(productType))
                {
                    productTypes.Add(productType);
                }

            }
            return productTypes;
        }

        private Country getCountry(string countryCode)
        {
            // A null country code is treated as "US". If no country matches, or the country list
            // is null, the result is null.
            return _applicationService.Countries?.FirstOrDefault(c => c.Code == (countryCode ?? "US"));
        }

        private bool getNutrientDosingIsVisible()
        {
            return _applicationService?.SelectedController?.Modules?.Any(m => m.Devices?.Any(d => d.DeviceType == DeviceType.DosingPump) == true) == true;
        }

        /// <summary>
        /// Returns whether polling should continue. A null response counts as still pending, so the
        /// loop keeps asking. Metadata is passed as null here, so only the controller-level options
        /// shape the display.
        /// </summary>
        private async Task<bool> refreshFirmwareOptions()
        {
            var result = await _cloudApiClient.GetControllerFirmwareOptions(_applicationService.SelectedController.Guid);

            if (result == null)
            {
                return true;
            }

            var latestFirmwareUpdateIsPending = result?.LatestFirmwareUpdateIsPending == true;

            setFirmwareUpdateProperties(result.Value, null);

            return latestFirmwareUpdateIsPending;
        }

        private async Task pollForCompletedFirmwareUpdate()
        {
            // Shows "in process" immediately, before the first request. HasLatestFirmwareVersion
            // false together with pending true selects the middle branch of
            // setFirmwareUpdateProperties.
            setFirmwareUpdateProperties(new ControllerFirmwareOptions { HasLatestFirmwareVersion = false, LatestFirmwareUpdateIsPending = true }, null);

            // Each pass refreshes first and waits only if the update is still pending. The loop
            // ends only when a non-null response reports no pending update, or when a call throws.
            while (await refreshFirmwareOptions())
            {
                await Task.Delay(_refreshFirmwareOptionsPeriod);
            }
        }

        /// <summary>
        /// Wraps polling for the un-awaited call from the constructor so that exceptions surface as
        /// an alert.
        /// </summary>
        private async Task pollForCompletedFirmwareUpdateAndAlert()
        {
            try
            {
                await pollForCompletedFirmwareUpdate();
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
            }
        }

        private async Task saveSettings()
        {
            // A second tap during a save is dropped, because _isSaving stays true until the
            // finally block below.
            if (_isSaving)
            {
                return;
            }

            // A save without a time zone is stopped here, before anything is sent.
            if (_selectedTimeZoneId == null)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.NoTimeZoneSelected);
                return;
            }

            IsSaving = true;

            try
            {
                // The picker index is cast back to the enum value, following the order described
                // at DayNightOptions.
                var ledDayNightOption = (DayNightOption)_selectedLedDayNightOptionIndex;

                // Both unit fields start as null and are filled in only under the conditions
                // below. Empty dosing times are sent as TimeSpan.Zero.
                var containerSettings = new ContainerSettings
                {
                    Name = _deviceName,
                    CountryCode = _selectedCountry?.Code,
                    TimeZoneId = _selectedTimeZoneId,
                    TimeZoneOffset = _timeZoneService.GetTimeZoneUtcOffset(_selectedTimeZoneId),
                    TimeZoneObservesDaylightSaving = await _timeZoneService.GetTimeZoneObservesDaylightSaving(_selectedTimeZoneId),
                    DayStartTime = _dayStartTime,
                    DayEndTime = _dayEndTime,
                    ShutdownTemperature = _shutdownTemperature,
                    LedBrightness = _ledBrightness,
                    LedDayNightOption = ledDayNightOption,
                    EnableAnalogLightingOverride = _enableAnalogLightingOverride,
                    NutrientDosingRunTime = _nutrientDosingRunTime.GetValueOrDefault(),
                    NutrientDosingWaitTime = _nutrientDosingWaitTime.GetValueOrDefault(),
                    TempUnitOfMeasure = null,
                    TdsUnitOfMeasure = null,
                };

                var controller = _applicationService.SelectedController;

                if (HasTempUOM)
                {
                    // For example, index 1 selects Celsius. An index of -1 from the constructor
                    // lookup leaves the unit null.
                    if (SelectedIndexTempUOM == 0 || SelectedIndexTempUOM == 1)
                    {
                        containerSettings.TempUnitOfMeasure = SelectedIndexTempUOM == 0 ? UnitOfMeasure.Temperature_FahrenheitDegree : UnitOfMeasure.Temperature_CelsiusDegree;
                    }
                }

                if (HasTdsUOM)
                {
                    if (SelectedIndexTdsUOM == 0 || SelectedIndexTdsUOM == 1)
                    {
                        containerSettings.TdsUnitOfMeasure = SelectedIndexTdsUOM == 0 ? UnitOfMeasure.TotalDissolvedSolids_WholeSaltEquivalent : UnitOfMeasure.TotalDissolvedSolids_ParsPerMillion;
                    }
                }


                // The remote update runs first. If it throws, the catch block shows the error and
                // none of the local assignments below happen, so the in-memory controller keeps
                // its old values.
                await _rulesUpdateService.UpdateContainerSettings(controller.Guid, containerSettings, controller.GetDeviceIds(), true);

                // The in-memory controller is updated to match what was sent, except for the two
                // units, which are sent but not copied back here.
                controller.Name = _deviceName;
                controller.CountryCode = _selectedCountry?.Code;
                controller.TimeZoneId = _selectedTimeZoneId;
                controller.TimeZoneOffset = containerSettings.TimeZoneOffset;
                controller.TimeZoneObservesDaylightSaving = containerSettings.TimeZoneObservesDaylightSaving.GetValueOrDefault();
                controller.DayStartTime = _dayStartTime;
                controller.DayEndTime = _dayEndTime;
                controller.ShutdownTemperature = _shutdownTemperature;
                controller.LedBrightness = _ledBrightness;
                controller.LedDayNightOption = ledDayNightOption;
                controller.EnableAnalogLightingOverride = _enableAnalogLightingOverride;
                controller.NutrientDosingRunTime = _nutrientDosingRunTime.GetValueOrDefault();
                controller.NutrientDosingWaitTime = _nutrientDosingWaitTime.GetValueOrDefault();

                // The matching entry in the controllers list also gets the new name, matched by
                // the controller's Guid.
                var controllerListItem = _applicationService.Controllers.FirstOrDefault(c => c.Id == controller.Guid);

                if (controllerListItem != null)
                {
                    controllerListItem.Name = _deviceName;
                }

                // Sent through MessagingCenter under "RefreshCurrentController". deleteController
                // instead uses the application service with "CurrentControllerUpdated".
                MessagingCenter.Send(this, "RefreshCurrentController");

                await _navigation.PopAsync();
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }
            finally
            {
                // Runs on success, failure and after navigation, so the toolbar always returns to
                // "Save".
                IsSaving = false;
            }
        }

        /// <summary>
        /// The controller-level flag and the per-module metadata reduce to one state. If the
        /// controller flag is null and there is no non-null metadata entry (an empty collection
        /// included), the method returns and leaves the current display unchanged. A null flag or a
        /// null per-module value counts as "has latest". "Up to date" outranks "pending". For
        /// example, a null flag with metadata [{HasLatestFirmwareVersion=false}] and nothing
        /// pending gives "available".
        /// </summary>
        private void setFirmwareUpdateProperties(ControllerFirmwareOptions controllerFirmwareOptions, ICollection<ControllerMetadataResponse> controllerMetadata)
        {
            if (controllerMetadata == null)
            {
                controllerMetadata = Array.Empty<ControllerMetadataResponse>();
            }

            if (controllerFirmwareOptions.HasLatestFirmwareVersion == null)
            {
                if (controllerMetadata.All(m => m == null))
                {
                    return;
                }
            }

            var latestFirmwareIsInstalled = controllerFirmwareOptions.HasLatestFirmwareVersion.GetValueOrDefault(true) && controllerMetadata.All(m => m?.HasLatestFirmwareVersion ?? true);

            var latestFirmwareUpdateIsPending = getLatestFirmwareUpdateIsPending(controllerFirmwareOptions, controllerMetadata);

            // All state flags are cleared first, so after this method exactly one of available, in
            // process and up to date is true.
            FirmwareUpdateVisible = true;
            FirmwareUpdateAvailable = false;
            FirmwareUpdateInProcess = false;
            FirmwareIsUpToDate = false;

            if (latestFirmwareIsInstalled)
            {
                FirmwareUpdateMessage = "Firmware is up to date";
                FirmwareIsUpToDate = true;
                UpdateFirmwareCommand = null;
            }
            else if (latestFirmwareUpdateIsPending)
            {
                FirmwareUpdateMessage = "Firmware update in process...";
                FirmwareUpdateInProcess = true;
                UpdateFirmwareCommand = null;
            }
            else
            {
                FirmwareUpdateMessage = "Firmware update available";
                FirmwareUpdateAvailable = true;
                UpdateFirmwareCommand = new AsyncCommand(updateFirmware);
            }
        }

        /// <summary>
        /// Pending if the controller-level flag says so or if any non-null metadata entry reports a
        /// pending version. Null values count as not pending.
        /// </summary>
        private static bool getLatestFirmwareUpdateIsPending(ControllerFirmwareOptions controllerFirmwareOptions, ICollection<ControllerMetadataResponse> controllerMetadata)
        {
            if (controllerFirmwareOptions.LatestFirmwareUpdateIsPending.GetValueOrDefault())
            {
                return true;
            }

            return controllerMetadata.Any(m => m?.LatestFirmwareVersionIsPending ?? default);
        }

        /// <summary>
        /// A controller with any metadata entries is a gateway, and each module lacking the latest
        /// firmware is updated in order, while null entries are skipped. The first declined warning
        /// returns at once, with no polling, even if earlier modules were already sent an update.
        /// Otherwise the controller's own device id is updated.
        /// </summary>
        private async Task updateFirmware()
        {
            var controller = _applicationService.SelectedController;

            var isGateway = controller.ControllerMetadata?.Any() == true;

            try
            {
                if (isGateway)
                {
                    foreach (var controllerMetadata in controller.ControllerMetadata)
                    {
                        var hasLatestFirmwareVersion = controllerMetadata?.HasLatestFirmwareVersion ?? true;

                        if (!hasLatestFirmwareVersion)
                        {
                            var updateSuccess = await updateControllerFirmware(controllerMetadata.LatestFirmwareUpgradeWarning, controllerMetadata.ControllerDeviceId);
                            if (!updateSuccess)
                                return;
                        }
                    }
                }
                else
                {
                    var updateSuccess = await updateControllerFirmware(controller.FirmwareOptions.LatestFirmwareUpgradeWarning, controller.DeviceId);
                    if (!updateSuccess)
                        return;
                }

                // Polling starts only after every required update request has been sent, and it
                // shows the in-process state immediately.
                await pollForCompletedFirmwareUpdate();
            }
            catch (Exception ex)
            {
                // Errors from the put requests and from polling both end up here as a single alert
                // with the exception message appended.
                await _alertHandler.DisplayAlert("There was an unexpected error when trying to update your device: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false only when the user declines the warning. A new registration or an empty
        /// warning skips the prompt. Exceptions from the put request pass up to updateFirmware's
        /// catch block.
        /// </summary>
        private async Task<bool> updateControllerFirmware(string firmwareUpgradeWarning, string deviceId)
        {
            if (!_isNewRegistration && !string.IsNullOrEmpty(firmwareUpgradeWarning))
            {
                if (!await _alertHandler.Confirm(firmwareUpgradeWarning))
                    return false;
            }

            await _cloudApiClient.PutControllerFirmware(deviceId, null, "latest");

            return true;
        }
    }
}
