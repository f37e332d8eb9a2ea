/*
 * Turns taps on the settings menu into navigation. The menu binds to SelectedMenuItem, whose
 * setter passes the item to navigate and whose getter always returns null. navigate picks the page
 * by the item's display name. Some entries first check that a controller exists, is selected or is
 * not still changing, and show an error alert instead of navigating when a check fails.
 */
using System.Linq;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Areas.Settings.ViewModels;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    internal class SettingsMenuViewModel
    {
        private readonly IPageFactory _pageFactory;
        private readonly IApplicationService _applicationService;
        private readonly IAlertHandler _alertHandler;
        private readonly IBiometricService _biometricService;

        public SimpleMenuItem SelectedMenuItem 
        {
            get => null;
            set => navigate(value);
        }

        public SettingsMenuViewModel(
            IPageFactory pageFactory,
            IApplicationService applicationService,
            IAlertHandler alertHandler,
            IBiometricService biometricService = null)
        {
            _pageFactory = pageFactory;
            _applicationService = applicationService;
            _alertHandler = alertHandler;
            _biometricService = biometricService;
        }
        
        private async void navigate(SimpleMenuItem menuItem)
        {
            if (menuItem == null) return;

            // The flag is set before any check, whatever the outcome.
            menuItem.IsSelected = true;

            // Items are matched by their exact name text; a name with no case does nothing beyond
            // setting IsSelected.
            switch (menuItem.Name)
            {
                case "Controller Profile":
                case "Room Profile":
                    // The checks run in order: no controllers, no selected controller, then a
                    // controller still changing; the first that holds shows its alert and stops.
                    if (!_applicationService.Controllers.Any()) 
                    {
                        await _alertHandler
                            .DisplayAlert(ErrorMessages.AddControllerToContinue);
                        break;
                    }
                    if (_applicationService.SelectedController == null)
                    {
                        await _alertHandler
                            .DisplayAlert(ErrorMessages.SelectControllerToContinue);
                        break;
                    }
                    if (_applicationService.IsSelectedControllerChanging)
                    {
                        await _alertHandler.DisplayAlert(ErrorMessages.WaitForControllerToLoad);
                        break;
                    }
                    await _pageFactory.PushControllerProfilePage();
                    break;
                case "Add New Hardware":
                    await _pageFactory.AddHardwarePage();
                    break;
                case "Update Controller WiFi":
                    // Clears this static flag on RegisterControllerViewModel before opening the
                    // Wi-Fi page in update-only mode.
                    RegisterControllerViewModel.JumpToWebWhenFinished = false;
                    await _pageFactory.PushAutoConfigureWifiPage(updateControllerWiFiOnly: true);
                    break;
                case "Configure Modules":
                case "Configure Equipment":
                    // The module, equipment, recipe and motor pages check only that the selected
                    // controller is not changing, not that one exists or is selected.
                    if (_applicationService.IsSelectedControllerChanging)
                    {
                        await _alertHandler.DisplayAlert(ErrorMessages.WaitForControllerToLoad);
                        break;
                    }
                    await _pageFactory.PushModulesPage();
                    break;
                case "Dosing Recipes":
                    if (_applicationService.IsSelectedControllerChanging)
                    {
                        await _alertHandler.DisplayAlert(ErrorMessages.WaitForControllerToLoad);
                        break;
                    }
                    await _pageFactory.PushDosingRecipesPage();
                    break;
                case "Motor Controls":
                    if (_applicationService.IsSelectedControllerChanging)
                    {
                        await _alertHandler.DisplayAlert(ErrorMessages.WaitForControllerToLoad);
                        break;
                    }
                    await _pageFactory.PushMotorControlsPage();
                    break;
                case "Preferences":
                    await _pageFactory.PushPreferencesPage();
                    break;
                case "Help":
                    await _pageFactory.PushWebViewPage("Help", "https://knowledgebase.vendor.example/");
                    break;
                case "Log Out":
                    // Clears the access token, swaps the main page for the login page, then calls
                    // Register and Logout on App-level services; PreferencesViewModel repeats
                    // these steps when biometric sign-in finds no stored credentials.
                    await _applicationService.SetApiAccessToken(null);
                    _applicationService.MainPage = _pageFactory.GetLoginPage();
                    App.PushNotificationService.Register();
                    App.MixPanelService.Logout();
                    break;
            }
        }
    }
}
