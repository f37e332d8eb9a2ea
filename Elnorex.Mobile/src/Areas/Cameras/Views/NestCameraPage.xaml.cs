/*
 * Code-behind for a page showing one Nest camera. The constructor builds a view model from the
 * camera, binds it to the page and wires two label taps: one opens the schedules page, the other
 * saves a snapshot. The view model is started each time the page appears and stopped each time it
 * disappears. While a snapshot saves, the label shows progress and cannot be tapped again, and any
 * exception is shown as an alert.
 */
using System;
using Elnorex.Mobile.Views.Forms;
using Elnorex.Services.NestApi.Models;
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NestCameraPage
    {
        private readonly NestCameraViewModel _nestCameraViewModel;
        private readonly AlertHandler _alertHandler;

        public NestCameraPage(NestCamera nestCamera)
        {
            // The handler is built first because the view model takes it, and snapshot errors are
            // shown through this same instance.
            _alertHandler = new AlertHandler(this);

            _nestCameraViewModel = new NestCameraViewModel(nestCamera, App.ApplicationService, App.CloudApiClient, Navigation, _alertHandler);
            Title = nestCamera.name;
            IconImageSource = "camera.png";

            Style = Styles.ContentPageStyle;
            BindingContext = _nestCameraViewModel;
            NavigationPage.SetBackButtonTitle(this, "Back");

            // Named XAML elements such as the two labels are only assigned here, so tap commands
            // must be set after this call.
            InitializeComponent();

            ManageSchedulesLabel.TapCommand =
                new AsyncCommand(async () =>
                    await Navigation.PushAsync(new NestSchedulesPage(_nestCameraViewModel.NestCamera)));

            CaptureSnapshotLabel.TapCommand = new AsyncCommand(takeJournalSnapshot);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _nestCameraViewModel.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _nestCameraViewModel.Stop();
        }

        private async System.Threading.Tasks.Task takeJournalSnapshot()
        {
            var initialButtonText = CaptureSnapshotLabel.Text;
            CaptureSnapshotLabel.Text = "Saving...";
            // Clearing the command stops a second tap from starting another save. A fresh command
            // is restored below once the save succeeds or its error alert has been shown.
            CaptureSnapshotLabel.TapCommand = null;
            try
            {
                await _nestCameraViewModel.SaveImageCommand.Execute();
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }
            CaptureSnapshotLabel.Text = initialButtonText;
            CaptureSnapshotLabel.TapCommand = new AsyncCommand(takeJournalSnapshot);
        }
    }
}
