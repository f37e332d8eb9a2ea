/*
 * Builds the calibration view model from app-wide services for one sensor, binds the page to it,
 * and ties the view model's Start and Stop to the page becoming visible and hidden.
 */
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Services;
using static Elnorex.Services.CloudApi.CloudApiClient;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Modules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrateNorrorexPage : ContentPage
    {
        private readonly CalibrateNorrorexViewModel _viewModel;

        public CalibrateNorrorexPage(string controllerDeviceId, string moduleSerialNumber, SensorResponse sensor)
        {
            // The one SensorReadingConverter is passed both directly and wrapped in a
            // SensorReadingFormatter.
            _viewModel = new CalibrateNorrorexViewModel(
                moduleSerialNumber, sensor,
                App.SensorReadingsUpdater,
                App.CloudApiClient,
                new AlertHandler(this),
                new SensorReadingFormatter(App.SensorReadingConverter),
                App.SensorReadingConverter);

            Title = "Calibrate " + sensor.Name;
            Style = Styles.ContentPageStyle;

            // Set before InitializeComponent, so markup bindings resolve against the view model as
            // soon as they are created.
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, including a return from a pushed page, so each Start is
            // paired with the Stop in OnDisappearing.
            _viewModel.Start();
        }

        protected override void OnDisappearing()
        {
            _viewModel.Stop();
        }
    }
}
