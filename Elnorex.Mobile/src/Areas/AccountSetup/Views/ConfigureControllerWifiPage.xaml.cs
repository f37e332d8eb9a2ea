/*
 * Lets the user pick an access point for the controller and save it through a wrapper that joins
 * the configure-Wi-Fi and Blufi services, with the service type set by the caller. The constructor
 * subscribes to the view model's messages, which switch the page between refreshing, selected,
 * saving and error states. On success it opens the register page with the view model's DeviceId.
 * OnAppearing starts the view model on a background task, so handlers that touch the UI from it
 * marshal to the main thread.
 */
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    public partial class ConfigureControllerWifiPage : ContentPage
    {
        private readonly ConfigureControllerWifiViewModel _viewModel;
        private readonly AlertHandler _alertHandler;
        
        public ConfigureControllerWifiPage(ConfigureControllerWifiServiceType serviceType)
        {
            var wrapper = new ConfigureControllerWifiServiceWrapper(App.ConfigureWifiService, App.BlufiService);
            wrapper.ServiceType = serviceType;

            _viewModel = new ConfigureControllerWifiViewModel(wrapper, App.ApplicationService);
            
            _alertHandler = new AlertHandler(this);
            
            Title = "Setup Device";

            Style = Styles.ContentPageStyle;

            BindingContext = _viewModel;
            NavigationPage.SetBackButtonTitle(this, "Back");

            InitializeComponent();

            // Passing _viewModel as the source means only messages from this page's own view model
            // reach these handlers.
            MessagingCenter.Subscribe<ConfigureControllerWifiViewModel>(this, "AccessPointRefreshStarted",
                sender => startRefresh(), _viewModel);

            MessagingCenter.Subscribe<ConfigureControllerWifiViewModel>(this, "AccessPointRefreshCompleted",
                sender => endRefresh(), _viewModel);

            MessagingCenter.Subscribe<ConfigureControllerWifiViewModel>(this, "AccessPointSelected",
                sender => accessPointSelected(), _viewModel);

            MessagingCenter.Subscribe<ConfigureControllerWifiViewModel>(this, "SelectAccessPointStarted",
                sender => startSelectAccessPoint(), _viewModel);
            
            // DeviceId is read when the success message arrives, not when the page is built.
            MessagingCenter.Subscribe<ConfigureControllerWifiViewModel>(this, "SelectAccessPointSucceeded",
                model => Navigation.PushAsync(new RegisterControllerPage(this._viewModel.DeviceId)), _viewModel);

            MessagingCenter.Subscribe<ConfigureControllerWifiViewModel, string>(this, "SelectAccessPointError",
                (sender, message) => selectAccessPointError(message), _viewModel);
        }

        /// <summary>
        /// After a pick, shows the password entry and a Next button and hides refresh until a new
        /// refresh starts.
        /// </summary>
        private void accessPointSelected()
        {
            PasswordEntryGrid.IsVisible = true;
            SetAccessPointButton.Text = "Next";
            SetAccessPointButton.IsEnabled = true;
            SetAccessPointButton.IsVisible = true;
            RefreshButton.IsVisible = false;
        }

        /// <summary>
        /// Re-enables the button and restores its label so the user can try again; the alert is
        /// shown on the main thread.
        /// </summary>
        private void selectAccessPointError(string message)
        {
            SetAccessPointButton.IsEnabled = true;
            SetAccessPointButton.Text = "Configure Wi-Fi";

            Device.BeginInvokeOnMainThread(async () =>
            {
                await _alertHandler.DisplayAlert(message);
            });
        }

        /// <summary>
        /// Disables the button while saving, so it can't be pressed again until a success or error
        /// message arrives.
        /// </summary>
        private void startSelectAccessPoint()
        {
            SetAccessPointButton.IsEnabled = false;
            SetAccessPointButton.Text = "Saving...";
        }

        private void endRefresh()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                RefreshingNetworks.IsVisible = false;
                RefreshButton.IsVisible = true;
            });   
        }

        private void startRefresh()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PasswordEntryGrid.IsVisible = false;
                SetAccessPointButton.IsVisible = false;
                RefreshButton.IsVisible = false;
                RefreshingNetworks.IsVisible = true;
            });
        }

        protected override void OnAppearing()
        {
            // Start runs on the thread pool, so appearing is not blocked while it works.
            Task.Run(async () => {
                await _viewModel.Start();
            });
        }
    }
}
