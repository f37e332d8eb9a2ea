/*
 * Code-behind for a setup page that starts the view model's Start each time the page appears or
 * retry is tapped, then opens the Wi-Fi configuration page with the view model's service type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Task = System.Threading.Tasks.Task;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllerConnectedPage : ContentPage
    {
        private readonly ControllerConnectedViewModel _viewModel;

        public ControllerConnectedPage()
        {
            // A single view model lives for the page's lifetime, so every Start call and the next
            // button share its state.
            _viewModel = new ControllerConnectedViewModel(
                new ConfigureControllerWifiServiceWrapper(null, App.BlufiService),
                App.ApplicationService);
                        
            Title = "Setup Device";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
        }

        private void nextButton_OnClicked(object sender, EventArgs e)
        {
            // The service type is read when the button is tapped, not when the page was built.
            Navigation.PushAsync(new ConfigureControllerWifiPage(_viewModel.ControllerWifiServiceType));
        }

        private void tryAgainButton_OnClicked(object sender, EventArgs e)
        {
            connect();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            connect();
        }

        private void connect()
        {
            // Start runs on a thread-pool thread and is not awaited, so OnAppearing and the click
            // handler return immediately.
            Task.Run(() => { return _viewModel.Start(); });
        }
    }
}
