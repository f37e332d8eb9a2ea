/*
 * Shows a sensor calibration screen bound to a calibration view model, which is built from the
 * given controller, module and sensor plus app-wide services. The view model is started when the
 * page appears, stopped when it disappears, and the page pops itself when Finished is clicked.
 */
using System;
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Modules.Views
{
    public partial class CalibrateSensorPage
    {
        private readonly CalibrateSensorViewModel _viewModel;

        public CalibrateSensorPage(string controllerDeviceId, string moduleSerialNumber, SensorResponse sensor)
        {
            var sensorReadingFormatter = new SensorReadingFormatter(App.SensorReadingConverter);
            _viewModel = new CalibrateSensorViewModel(controllerDeviceId, moduleSerialNumber, sensor,
                App.SensorReadingsUpdater, sensorReadingFormatter, App.CloudApiClient, App.ControllerService,
                new AlertHandler(this));
            Title = $"Calibrate {sensor.Name}";

            Style = Styles.ContentPageStyle;
            // Set before InitializeComponent so the XAML bindings find the view model as soon as
            // they are created.
            BindingContext = _viewModel;
            
            InitializeComponent();
        }

        private void finishedButton_OnClicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            _viewModel.Start();
        }

        protected override void OnDisappearing()
        {
            _viewModel.Stop();
        }
    }
}
