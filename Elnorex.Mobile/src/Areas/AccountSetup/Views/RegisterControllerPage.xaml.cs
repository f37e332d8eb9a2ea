/*
 * Drives the visible steps of registering a scanned controller. The view model runs the
 * registration check and the registration itself, and reports each outcome through MessagingCenter
 * messages. This page's handlers then choose which sections and buttons are shown. Each handler is
 * dispatched to the main thread because it changes bound UI state. Start is called every time the
 * page appears, so the check only begins once the page is on screen.
 */
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Services;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    public partial class RegisterControllerPage : ContentPage
    {
        /// <summary>
        /// The scan page that pushed this one, if any. It is kept only so its scanning can be
        /// switched back on when the user goes back.
        /// </summary>
        private readonly ScanRegisterControllerPage _scanRegisterControllerPage;
        private readonly RegisterControllerViewModel _viewModel;

        public RegisterControllerPage(
            string deviceId,
            bool skipConnectionCheck = false,
            ScanRegisterControllerPage scanRegisterControllerPage = null)
        {
            var service = new RegisterControllerService(App.CloudApiClient, new AlertHandler(this));
            _scanRegisterControllerPage = scanRegisterControllerPage;
            _viewModel = new RegisterControllerViewModel(
                deviceId,
                skipConnectionCheck,
                App.ApplicationService,
                service,
                App.CloudApiClient,
                new AlertHandler(this),
                new PageFactory(Navigation));
            // While a registration is in progress, this hides the name entry, the room picker and
            // the register button so the request can't be sent again. Other properties, and
            // IsRegistering turning false, are ignored.
            _viewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != "IsRegistering" || !_viewModel.IsRegistering)
                {
                    return;
                }
                _viewModel.EnterDeviceName = false;
                _viewModel.SelectRoomScreen = false;
                _viewModel.RegisterDeviceButtonVisible = false;
            };
            Title = "Setup Device";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
            _viewModel.DeviceName = "My Grow Room";

            MessagingCenter.Subscribe<RegisterControllerViewModel>(
                this,
                "RegistrationCheckCompleted",
                model => Device.BeginInvokeOnMainThread(onRegistrationCheckCompleted));

            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "DeviceRegistrationSucceeded",
                model => Device.BeginInvokeOnMainThread(onRegistrationSucceeded));

            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "DeviceRegistrationFailed",
                model => Device.BeginInvokeOnMainThread(onRegistrationFailed));

            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "NeedToEnterRoom",
                model => Device.BeginInvokeOnMainThread(onNeedEnterRoom));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.Start();
        }

        protected override bool OnBackButtonPressed()
        {
            // Going back returns to the scan page, so scanning is re-enabled there first. The page
            // is optional, so a null reference is skipped.
            _scanRegisterControllerPage?.EnableScanning();
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Picks one of three layouts. An already registered controller only gets the dashboard
        /// button. When AutoConfigureWifiPage.UpdateControllerWiFiOnly is set, all setup inputs are
        /// hidden and both the dashboard button and the new-hardware prompt are shown. Otherwise
        /// the name entry and register button appear.
        /// </summary>
        private void onRegistrationCheckCompleted()
        {
            if (_viewModel.DeviceIsRegistered)
            {
                _viewModel.NeedToAddNewHardwareVisible = false;
                _viewModel.GoToDashboardButtonVisible = true;
                return;
            }

            if (AutoConfigureWifiPage.UpdateControllerWiFiOnly)
            {
                _viewModel.EnterDeviceName = false;
                _viewModel.SelectRoomScreen = false;
                _viewModel.RegisterDeviceButtonVisible = false;
                _viewModel.GoToDashboardButtonVisible = true;
                _viewModel.NeedToAddNewHardwareVisible = true;
                return;
            }

            _viewModel.NeedToAddNewHardwareVisible = false;
            _viewModel.SelectRoomScreen = false;
            _viewModel.EnterDeviceName = true;
            _viewModel.RegisterDeviceButtonVisible = true;
            UpdateChildrenLayout();
        }

        /// <summary>
        /// A failed registration puts the user back on the name entry with the register button,
        /// leaving the room picker closed.
        /// </summary>
        private void onRegistrationFailed()
        {
            _viewModel.SelectRoomScreen = false;
            _viewModel.EnterDeviceName = true;
            _viewModel.RegisterDeviceButtonVisible = true;
            UpdateChildrenLayout();
        }

        /// <summary>
        /// Hides the setup inputs and marks success. The dashboard is offered only when an existing
        /// room was picked and the hardware wizard is not required. A new room or a pending wizard
        /// sends the user to settings instead.
        /// </summary>
        private void onRegistrationSucceeded()
        {
            _viewModel.EnterDeviceName = false;
            _viewModel.SelectRoomScreen = false;
            _viewModel.RegisterDeviceButtonVisible = false;
            _viewModel.DeviceRegistrationSucceeded = true;
            if (_viewModel.PickedExistingRoom && !_viewModel.RequiresFinishHardwareWizard)
            {
                _viewModel.GoToDashboardButtonVisible = true;

            }
            else
            {
                _viewModel.GoToSettingsButtonVisible = true;
            }
            UpdateChildrenLayout();
        }

        /// <summary>
        /// Replaces the name entry with the room selection step, and hides the register button
        /// while a room is chosen.
        /// </summary>
        private void onNeedEnterRoom()
        {
            _viewModel.RegisterDeviceButtonVisible = false;
            _viewModel.EnterDeviceName = false;
            _viewModel.SelectRoomScreen = true;
            UpdateChildrenLayout();
        }

        /// <summary>
        /// The loop runs for i = 1 and i = 2, each time removing the page directly beneath this
        /// one. For a stack A, B, C, D, this page, the loop leaves A, B, this page, and the pop
        /// then shows B. The loop needs at least two pages below this one in the stack.
        /// </summary>
        private async void tryAgainButton_OnClicked(object sender, System.EventArgs e)
        {
            for(int i =1; i < 3; i++)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }
            await Navigation.PopAsync();
        }
    }
}
