/*
 * Backs the preferences page. The constructor reads the stored units and display flags from the
 * application service into picker indexes and switches. saveSettings writes the chosen values
 * back, reloads the selected controller from the cloud API, broadcasts a refresh message and pops
 * the page. Biometric sign-in is handled apart from saving: Load reads its state once, and
 * flipping the switch starts SetBioAuthentication at once, which talks to the biometric service
 * and always reloads the switch from it afterwards. Picker indexes are positions in the unit
 * lists, so the order of those lists must match what saveSettings parses or maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Services;
using Elnorex.Extensions;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Models.Operational;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    internal class PreferencesViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        private readonly IBiometricService _biometricService;
        private readonly IPageFactory _pageFactory;
        /// <summary>
        /// Picker positions into the matching unit lists; -1 means the stored unit is not in the
        /// list, which is what IndexOf returns when no entry matches.
        /// </summary>
        private int _selectedTemperatureUnitIndex;
        private int _selectedVpdUnitIndex;
        private int _selectedTdsUnitIndex;
        private int _selectedLightLevelUnitIndex;
        /// <summary>
        /// Refilled each time LightLevelUnits is read, in the same order as the strings it returns,
        /// so saveSettings can turn a picker index straight into a unit.
        /// </summary>
        private UnitOfMeasure[] _lightLevelUnits;
        private bool _useGaugesDashboard;
        private bool _enableLegacyUI;
        private bool _isSaving;
        private bool _bioAuthenticationEnabled;
        private bool _isLoading;
        private bool _isLoaded;
        private string _bioAuthenticationLabel;
        /// <summary>
        /// Set while SetBioAuthentication runs; it blocks a second change and stops the
        /// BioAuthenticationEnabled setter from storing a new value in the meantime.
        /// </summary>
        private bool _isChangingBioAuthentication;

        /// <summary>
        /// Each read builds a new array; entries are enum names so saveSettings can turn the
        /// selected one back with Enum.Parse.
        /// </summary>
        public IList<string> TemperatureUnits => new[]
        {
            UnitOfMeasure.Fahrenheit.ToString(),
            UnitOfMeasure.Celsius.ToString()
        };

        public IList<string> VpdUnits => new[]
        {
            UnitOfMeasure.Imperial.ToString(),
            UnitOfMeasure.Metric.ToString()
        };

        /// <summary>
        /// Display descriptions rather than enum names, so saveSettings maps index 0 to Ppm and any
        /// other index to Us instead of parsing.
        /// </summary>
        public IList<string> TdsUnits => new[]
        {
            UnitOfMeasure.Ppm.ToDescription(DataPointMetric.TDS),
            UnitOfMeasure.Us.ToDescription(DataPointMetric.TDS)
        };

        /// <summary>
        /// Reading this also refills _lightLevelUnits as a side effect.
        /// </summary>
        public IList<string> LightLevelUnits => getLightLevelUnits();

        public int SelectedTemperatureUnitIndex
        {
            get => _selectedTemperatureUnitIndex;
            set
            {
                if (_selectedTemperatureUnitIndex == value) return;
                _selectedTemperatureUnitIndex = value;
                OnPropertyChanged();
            }
        }

        public int SelectedVpdUnitIndex
        {
            get => _selectedVpdUnitIndex;
            set
            {
                if (_selectedVpdUnitIndex == value) return;
                _selectedVpdUnitIndex = value;
                OnPropertyChanged();
            }
        }
        
        public int SelectedTdsUnitIndex
        {
            get => _selectedTdsUnitIndex;
            set
            {
                if (_selectedTdsUnitIndex == value) return;
                _selectedTdsUnitIndex = value;
                OnPropertyChanged();
            }
        }

        public int SelectedLightLevelUnitIndex
        {
            get => _selectedLightLevelUnitIndex;
            set
            {
                if (_selectedLightLevelUnitIndex == value) return;
                _selectedLightLevelUnitIndex = value;
                OnPropertyChanged();
            }
        }
        
        public bool UseGaugesDashboard
        {
            get => _useGaugesDashboard;
            set
            {
                if (_useGaugesDashboard == value) return;
                _useGaugesDashboard = value;
                OnPropertyChanged();
            }
        }
        
        public bool EnableLegacyUI
        {
            get => _enableLegacyUI;
            set
            {
                if (_enableLegacyUI == value) return;
                _enableLegacyUI = value;
                OnPropertyChanged();
            }
        }

        public bool BioAuthenticationEnabled
        {
            get => _bioAuthenticationEnabled;
            set
            {
                // While a change is in progress the new value is dropped but the notification
                // still fires, so the switch re-reads and shows the old value.
                if (_bioAuthenticationEnabled != value)
                {
                    if (!_isChangingBioAuthentication)
                    {
                        _bioAuthenticationEnabled = value;
                        // Starts the enable or disable without awaiting it; the field already
                        // holds the requested value and is corrected by the reload at the end of
                        // SetBioAuthentication.
                        SetBioAuthentication(_bioAuthenticationEnabled);
                    }
                    OnPropertyChanged();
                }
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value != _isLoading)
                {
                    _isLoading = value;
                    OnPropertyChanged();
                    // IsNotLoading is computed from IsLoading, so it needs its own notification.
                    OnPropertyChanged(nameof(IsNotLoading));
                }
            }
        }

        public bool IsNotLoading => !IsLoading;

        public string BioAuthenticationLabel
        {
            get => _bioAuthenticationLabel;
            set
            {
                if (value == _bioAuthenticationLabel) return;
                _bioAuthenticationLabel = value;
                OnPropertyChanged();
            }
        }

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (value == _isSaving) return;
                _isSaving = value;
                OnPropertyChanged();
                // The toolbar text is computed from _isSaving, so it changes with it.
                OnPropertyChanged(nameof(this.SaveToolbarItemText));
            }
        }
        public string SaveToolbarItemText => !_isSaving ? "Save" : "Saving...";
        public AsyncCommand SaveCommand { get; }

        public PreferencesViewModel(
            IApplicationService applicationService,
            INavigation navigation,
            IAlertHandler alertHandler,
            IBiometricService biometricService,
            IPageFactory pageFactory)
        {
            _applicationService = applicationService;
            _navigation = navigation;
            _alertHandler = alertHandler;
            _biometricService = biometricService;
            _pageFactory = pageFactory;

            // With no application service the ?. chain gives null and IndexOf(null) gives -1;
            // temperature and VPD are matched by enum name, TDS and light level by description.
            _selectedTemperatureUnitIndex = TemperatureUnits
                .IndexOf(applicationService?.TemperatureUnitOfMeasure.ToString());
            _selectedVpdUnitIndex = VpdUnits
                .IndexOf(applicationService?.VpdUnitOfMeasure.ToString());
            _selectedTdsUnitIndex = TdsUnits
                .IndexOf(applicationService?.TdsUnitOfMeasure.ToDescription(DataPointMetric.TDS));
            // This read also fills _lightLevelUnits, which saveSettings later indexes.
            _selectedLightLevelUnitIndex = LightLevelUnits
                .IndexOf(applicationService?.LightLevelUnitOfMeasure.ToDescription(DataPointMetric.PPFD));
            _useGaugesDashboard = _applicationService?.UseGaugesDashboard ?? false;
            _enableLegacyUI = _applicationService?.EnableLegacyUI ?? false;

            SaveCommand = new AsyncCommand(saveSettings);

            _isLoaded = false;
            _isChangingBioAuthentication = false;
            // Set before Load runs so the page starts in its loading state.
            IsLoading = true;
        }

        public async Task Load()
        {
            // Only the first call loads; _isLoaded is set in the finally, so later calls do not
            // retry a load that failed.
            if (_isLoaded) return;
            IsLoading = true;
            try
            {
                await LoadBioAuthentication();
            }
            finally
            {
                IsLoading = false;
                _isLoaded = true;
            }
        }

        private async Task LoadBioAuthentication()
        {
            // Writes the field rather than the property so that loading does not go through the
            // setter and start SetBioAuthentication.
            _bioAuthenticationEnabled = await _biometricService.IsEnabled();
            OnPropertyChanged(nameof(BioAuthenticationEnabled));
            BioAuthenticationLabel = await _biometricService.GetMessage(BioFailureMessageType.SwitchLabel);
        }

        public async void SetBioAuthentication(bool isEnabled)
        {
            // Ignores a call made while an earlier change is still running.
            if (_isChangingBioAuthentication) return;
            try
            {
                _isChangingBioAuthentication = true;

                if (isEnabled)
                {
                    // Enabling needs stored credentials; without them the user is asked whether to
                    // sign out and log in again.
                    if (await _biometricService.HasCredentialsStored())
                    {
                        var isAvailable = await _biometricService.IsAvailable();
                        var supportedAuthenticationType = await _biometricService.SupportedAuthenticationType();

                        if (isAvailable)
                        {
                            var result = await _biometricService.ConfirmBioAuthentication();
                            // A declined or failed confirmation does nothing here; the reload in
                            // the finally then shows the switch as it really is.
                            if (result == true)
                            {
                                var enabled = await _biometricService.Enable();
                                if (enabled != true)
                                {
                                    var message = await _biometricService.GetMessage(
                                        BioFailureMessageType.FailedToEnable);
                                    await _alertHandler.DisplayAlert(message);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            var message = await _biometricService.GetMessage(BioFailureMessageType.NotSetupOnDevice);
                            await _alertHandler.DisplayAlert(message);
                            return;
                        }
                    }
                    else if (await _alertHandler.Confirm(DialogPrompts.BioAuthenticationNoCredentials))
                    {
                        // Same sign-out steps as the Log Out item in SettingsMenuViewModel: clear
                        // the token, show the login page, then call Register and Logout on the
                        // App-level services.
                        await _applicationService.SetApiAccessToken(null);
                        _applicationService.MainPage = _pageFactory.GetLoginPage();
                        App.PushNotificationService.Register();
                        App.MixPanelService.Logout();
                        return;
                    }
                }
                else
                {
                    await _biometricService.Disable();
                }
            }
            finally
            {
                // Runs on every path, the early returns included, so the switch and its label end
                // up matching what the biometric service reports.
                _isChangingBioAuthentication = false;
                await LoadBioAuthentication();
            }
        }

        private string[] getLightLevelUnits()
        {
            _lightLevelUnits = new[]
            {
                UnitOfMeasure.UmolsPerMeterSquared,
                UnitOfMeasure.Lux,
                UnitOfMeasure.Watts,
                UnitOfMeasure.WattsPerMeterSquared,
                UnitOfMeasure.WattsPerFoot,
                UnitOfMeasure.Btu,
                UnitOfMeasure.BtuPerMeterSquared,
                UnitOfMeasure.BtuPerFoot,
                UnitOfMeasure.KJouleDay,
                UnitOfMeasure.KJouleDayPerMeterSquared,
                UnitOfMeasure.KJouleDayPerFoot
            };
            // Converts each unit to its PPFD description, keeping the same order as
            // _lightLevelUnits.
            return _lightLevelUnits.Select(u => u.ToDescription(DataPointMetric.PPFD)).ToArray();
        }

        private async Task saveSettings()
        {
            // Ignores a second save started while one is running.
            if (_isSaving) return;
            IsSaving = true;
            try
            {
                _applicationService.TemperatureUnitOfMeasure = (UnitOfMeasure)Enum
                    .Parse(typeof(UnitOfMeasure), TemperatureUnits[_selectedTemperatureUnitIndex]);
                // the stored VPD unit may be one this page does not offer (kPa, as the organisation dashboard sets it)
                if (_selectedVpdUnitIndex != -1)
                {
                    _applicationService.VpdUnitOfMeasure = (UnitOfMeasure)Enum
                        .Parse(typeof(UnitOfMeasure), VpdUnits[_selectedVpdUnitIndex]);
                }
                // Index 0 stores Ppm; every other value, -1 included, stores Us.
                _applicationService.TdsUnitOfMeasure = _selectedTdsUnitIndex == 0 ? UnitOfMeasure.Ppm : UnitOfMeasure.Us;
                // -1 leaves the stored light unit unchanged when it is not one of the listed ones.
                if (_selectedLightLevelUnitIndex != -1)
                {
                    _applicationService.LightLevelUnitOfMeasure = _lightLevelUnits[_selectedLightLevelUnitIndex];
                }
                _applicationService.UseGaugesDashboard = _useGaugesDashboard;
                _applicationService.EnableLegacyUI = _enableLegacyUI;
                // Fetches the selected controller again by its Guid after the units change; this
                // goes through the App-wide service, not the injected one.
                App.ApplicationService.SelectedController = await App.CloudApiClient
                    .GetContainer(App.ApplicationService.SelectedController.Guid);
                // Tells subscribers to refresh the current controller before the page closes.
                MessagingCenter.Send(this, "RefreshCurrentController");
                await _navigation.PopAsync();
            }
            catch (Exception e)
            {
                // Any failure shows an alert and leaves the page open; IsSaving is reset below
                // either way, since this catch takes every Exception.
                await _alertHandler.DisplayAlert(e);
            }
            IsSaving = false;
        }
    }
}
