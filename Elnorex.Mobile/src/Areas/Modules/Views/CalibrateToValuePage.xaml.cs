/*
 * Lets the user assign a target value to a sensor. The XAML shows the live reading and a value
 * entry, and swaps Update Sensor for a disabled Updating button while an update runs. Once the
 * view model reports completion, a Finished button pops this page.
 */
using System;
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Modules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrateToValuePage
    {
        private readonly CalibrateToValueViewModel _viewModel;

        public CalibrateToValuePage(string controllerDeviceId, string moduleSerialNumber, SensorResponse sensor)
        {
            // The converter is passed both on its own and wrapped in a formatter.
            _viewModel = new CalibrateToValueViewModel(controllerDeviceId, moduleSerialNumber, sensor,
                App.SensorReadingsUpdater, App.CloudApiClient, App.ControllerService, new AlertHandler(this),
                new SensorReadingFormatter(App.SensorReadingConverter), App.SensorReadingConverter);
            Title = $"Calibrate {sensor.Name}";

            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            
            InitializeComponent();
        }

        private void finishedButton_OnClicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            // Paired with Stop on disappearing, so each visit to the page gets one Start and one
            // Stop.
            _viewModel.Start();
        }

        protected override void OnDisappearing()
        {
            _viewModel.Stop();
        }
    }
}
