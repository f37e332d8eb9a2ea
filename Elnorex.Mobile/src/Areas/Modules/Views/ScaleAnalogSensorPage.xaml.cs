/*
 * Hosts the configure page for one sensor of a module. It binds a view model built from the
 * module, the sensor and app-wide services, and runs that view model's live work only while the
 * page is shown.
 */
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Modules.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ScaleAnalogSensorPage : SaveDeletePage
    {
        readonly ScaleAnalogSensorPageViewModel _viewModel;

        public ScaleAnalogSensorPage(ModuleResponse module, SensorResponse sensor)
        {
            _viewModel
                = new ScaleAnalogSensorPageViewModel(
                    module,
                    sensor,
                    App.AppServices,
                    new Services.PageServices(this),
                    App.SensorReadingsUpdater,
                    new Elnorex.Services.SensorReadingFormatter(
                        App.SensorReadingConverter));
            Title = "Configure " + sensor.Name;
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;

            InitializeComponent();

            IncludeDeleteToolbarItem = false;

            // Read-only sensors return here before Status is set to Ready, so the page keeps its
            // default status.
            if (_viewModel.IsReadOnly)
                return;

            Status = SaveDeletePageStatus.Ready;
        }

        protected override void OnAppearing()
        {
            // Start here and Stop in OnDisappearing come in pairs, so each appearance gets exactly
            // one stop when the page leaves.
            _viewModel.Start();
        }

        protected override void OnDisappearing()
        {
            _viewModel.Stop();
        }
    }
}
