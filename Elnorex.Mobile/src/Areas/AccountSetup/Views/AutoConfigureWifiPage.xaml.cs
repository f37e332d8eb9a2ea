/*
 * Shows the Wi-Fi access points that the view model finds and keeps a polling loop running while
 * the page is visible. The constructor builds the view model and listens for changes to
 * AccessPoints. OnAppearing subscribes to the view model's messages, starts a 2-second timer
 * tagged with a fresh id and ticks once at once. OnDisappearing unsubscribes and clears that id,
 * which ends the timer. Messages and list changes switch the visible parts between the list,
 * spinner, refresh button and location-permission panel. With jumpToBlufi the page stays invisible
 * until its first appearance hands control to the Blufi screen.
 */
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using System;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    public partial class AutoConfigureWifiPage : ContentPage
    {
        private readonly AutoConfigureWifiViewModel _viewModel;
        private readonly AlertHandler _alertHandler;
        /// <summary>
        /// Id of the timer started by the latest OnAppearing; it is null while the page is hidden,
        /// and a Tick carrying any other id returns false, which stops its timer.
        /// </summary>
        private string _currentTimerId;
        /// <summary>
        /// True while the view model's Tick is being awaited on the main thread, so overlapping
        /// timer callbacks skip instead of running it twice at once.
        /// </summary>
        private bool _inTick;
        /// <summary>
        /// Cleared after its first use in OnAppearing, so the Blufi handoff happens once and not on
        /// every return to this page.
        /// </summary>
        private bool _jumpToBlufi;

        /// <summary>
        /// Static, so every reader sees the value from the most recently constructed page.
        /// </summary>
        public static bool UpdateControllerWiFiOnly { get; private set; }
        public AutoConfigureWifiPage(bool updateControllerWiFiOnly, bool jumpToBlufi)
        {
            UpdateControllerWiFiOnly = updateControllerWiFiOnly;

            _jumpToBlufi = jumpToBlufi;

            _alertHandler = new AlertHandler(this);

            _viewModel = new AutoConfigureWifiViewModel(App.ConfigureWifiService,
                App.ApplicationService,
                new PageFactory(Navigation), App.BlufiService,
                Navigation,
                updateControllerWiFiOnly);
            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;

            Title = UpdateControllerWiFiOnly ? "Setup Device" : "Setup Device";

            Style = Styles.ContentPageStyle;

            BindingContext = _viewModel;
            NavigationPage.SetBackButtonTitle(this, "Back");

            // Must run before the named elements below are used; wiring SizeChanged earlier would
            // touch fields not yet set.
            InitializeComponent();

            labelCircle1.SizeChanged += labelCircle1_OnSizeChanged;
            labelCircle2.SizeChanged += labelCircle2_OnSizeChanged;
            labelCircle3.SizeChanged += labelCircle3_OnSizeChanged;

            // Keeps the page invisible when it only forwards to Blufi; OnAppearing sets Opacity
            // back to 1 after the handoff.
            if (jumpToBlufi) Opacity = 0;
        }

        private void labelCircle1_OnSizeChanged(object sender, EventArgs e)
        {
            sizeCircleLabel(labelCircle1, boxCircle1, label1, 2);
        }

        private void labelCircle2_OnSizeChanged(object sender, EventArgs e)
        {
            sizeCircleLabel(labelCircle2, boxCircle2, label2, 4);
        }
        
        private void labelCircle3_OnSizeChanged(object sender, EventArgs e)
        {
            sizeCircleLabel(labelCircle3, boxCircle3, label3, 4);
        }

        /// <summary>
        /// Makes the circle a square 1.25 times the label's larger side, e.g. a 40x24 label gives a
        /// 50x50 circle. Zero or NaN sizes are skipped.
        /// </summary>
        private static void sizeCircleLabel(VisualElement circleLabel, VisualElement circle, VisualElement label, int labelLines)
        {
            if (circleLabel.Width > 0
                && circleLabel.Height > 0
                && !double.IsNaN(circleLabel.Width)
                && !double.IsNaN(circleLabel.Height))
            {
                var circleDiameter = Math.Max(circleLabel.Width, circleLabel.Height) * 1.25;
                circle.WidthRequest = circleDiameter;
                circle.HeightRequest = circleDiameter;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscriptions come after the awaited disconnect, so a message sent during that await
            // is not received by this page.
            _viewModel.SelectedAccessPoint = null;

            await _viewModel.DisconnectBlufi();

            MessagingCenter.Subscribe<AutoConfigureWifiViewModel>(this, "WifiScanRequested",
                model => Device.BeginInvokeOnMainThread(onWifiScanRequested));

            MessagingCenter.Subscribe<AutoConfigureWifiViewModel>(this, "WifiDisabled",
                model => Device.BeginInvokeOnMainThread(onWifiDisabled));

            MessagingCenter.Subscribe<AutoConfigureWifiViewModel, string>(this, "WifiScanFailed",
                (model, s) => onWifiScanFailed(s));

            MessagingCenter.Subscribe<AutoConfigureWifiViewModel, string>(this, "LocationAccessDenied",
                (model, s) => onLocationAccessDenied(s));

            MessagingCenter.Subscribe<AutoConfigureWifiViewModel, string>(this, "ConnectToAccessPointFailed",
                async (model, s) =>
                {
                    await _alertHandler.DisplayAlert(s);
                });

            // Each appearance gets a new id, so a timer left from an earlier appearance sees a
            // different id, returns false and stops; only the newest timer keeps repeating.
            var timerId = Guid.NewGuid().ToString();
            _currentTimerId = timerId;

            Device.StartTimer(TimeSpan.FromSeconds(2), () => Tick(timerId));

            // Runs the first tick now instead of waiting for the first 2-second interval.
            Tick(timerId);

            if (_jumpToBlufi)
            {
                _jumpToBlufi = false;

                GoToBlufiScreen();

                Opacity = 1;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<AutoConfigureWifiViewModel>(this, "WifiScanRequested");

            MessagingCenter.Unsubscribe<AutoConfigureWifiViewModel>(this, "WifiDisabled");

            MessagingCenter.Unsubscribe<AutoConfigureWifiViewModel, string>(this, "WifiScanFailed");

            MessagingCenter.Unsubscribe<AutoConfigureWifiViewModel, string>(this, "LocationAccessDenied");

            MessagingCenter.Unsubscribe<AutoConfigureWifiViewModel, string>(this, "ConnectToAccessPointFailed");

            // Makes the next timer callback return false, which stops Device.StartTimer; a tick
            // already queued on the main thread then skips the view model call.
            _currentTimerId = null;
        }

        private void onAccessPointsChanged()
        {
            AccessPointListView.ItemsSource = _viewModel.AccessPoints;
            
            // The empty-state panel shows when the list is null or has no items.
            NoDevicesLayout.IsVisible = (_viewModel.AccessPoints?.Count ?? 0) == 0;

            showAccessPointInterface();
        }

        private async void onLocationAccessDenied(string s)
        {
            await _alertHandler.DisplayAlert(s);

            
            // Swaps the scan panel for the permission-denied panel; retryButton_OnClicked swaps
            // them back.
            ScanForWiFiStackLayout.IsVisible = false;
            LocationPermissionDeniedStackLayout.IsVisible = true;
        }

        private async void onWifiDisabled()
        {
            await _alertHandler.DisplayAlert(ErrorMessages.WifiDisabled);

            showAccessPointInterface();
        }

        private async void onWifiScanFailed(string s)
        {
            await _alertHandler.DisplayAlert(s);

            showAccessPointInterface();
        }

        /// <summary>
        /// Hides the list, empty-state panel and refresh button and shows the spinner;
        /// showAccessPointInterface undoes all of it except the empty-state panel.
        /// </summary>
        private void onWifiScanRequested()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                AccessPointListView.IsVisible = false;
                NoDevicesLayout.IsVisible = false;
                ActivityIndicator.IsVisible = true;
                RefreshButton.IsVisible = false;
            });
        }

        private void showAccessPointInterface()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                AccessPointListView.IsVisible = true;
                ActivityIndicator.IsVisible = false;
                RefreshButton.IsVisible = true;
            });
        }

        private void viewModel_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only AccessPoints changes matter here; the update is marshalled so the UI runs on
            // the main thread whichever thread raised the event.
            if (propertyChangedEventArgs.PropertyName == nameof(AutoConfigureWifiViewModel.AccessPoints))
            {
                Device.BeginInvokeOnMainThread(onAccessPointsChanged);
            }
        }

        private void retryButton_OnClicked(object sender, EventArgs e)
        {
            showAccessPointInterface();

            ScanForWiFiStackLayout.IsVisible = true;
            LocationPermissionDeniedStackLayout.IsVisible = false;

            _viewModel.RequestWifiScanCommand.Execute();
        }

        private void manualSetupButton_OnClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ManualConfigureWifiPage());
        }

        public void GoToBlufiScreen()
        {
            _viewModel?.GoToBlufiScreen();
        }

        /// <summary>
        /// The return value tells Device.StartTimer whether to repeat: true only while localTimerId
        /// still equals the current non-null id. If a tick is still running, nothing new is queued.
        /// Queued work re-checks the id because the page may disappear between queueing and
        /// running.
        /// </summary>
        private bool Tick(string localTimerId)
        {
            try
            {
                if (_inTick) return _currentTimerId == localTimerId && _currentTimerId != null;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (_currentTimerId == localTimerId)
                        {
                            _inTick = true;

                            await _viewModel.Tick();
                        }
                    }
                    finally
                    {
                        // Reset in finally, so a view model Tick that throws cannot leave _inTick
                        // set and block every later tick.
                        _inTick = false;
                    }
                });
            }
            catch (Exception)
            {

            }

            return _currentTimerId == localTimerId && _currentTimerId != null;
        }
    }
}
