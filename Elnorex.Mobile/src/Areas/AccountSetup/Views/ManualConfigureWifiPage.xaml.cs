/*
 * Polls every two seconds, while this page is shown, whether the controller is connected, and
 * pushes ControllerConnectedPage once it is. OnAppearing starts the loop and OnDisappearing clears
 * the flag that stops it.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    public partial class ManualConfigureWifiPage : ContentPage
    {
        private readonly ConfigureControllerWifiServiceWrapper _configureControllerWifiService;
        private bool _isDetectingControllerConnection;
        /// <summary>
        /// Counts appearances so that a loop from an earlier appearance can tell it has been
        /// superseded.
        /// </summary>
        private int _detectionRun;

        public ManualConfigureWifiPage()
        {
            Title = "Setup Device";
            Style = Styles.ContentPageStyle;
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();

            _configureControllerWifiService = new ConfigureControllerWifiServiceWrapper(null, App.BlufiService);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _isDetectingControllerConnection = true;
            // If the page reappears while an older loop is still awaiting, that loop sees run !=
            // _detectionRun and exits, so only the newest loop keeps polling.
            var run = ++_detectionRun;
            while (_isDetectingControllerConnection && run == _detectionRun)
            {
                // The flag and run are checked again after the await because the page may have
                // disappeared or reappeared while IsConnected was pending.
                if (await _configureControllerWifiService.IsConnected() && _isDetectingControllerConnection && run == _detectionRun)
                {
                    await Navigation.PushAsync(new ControllerConnectedPage());
                    return;
                }

                await Task.Delay(2000);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _isDetectingControllerConnection = false;
        }
    }
}
