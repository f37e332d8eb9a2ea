/*
 * Sets up the preferences page by building its view model from the app-wide service, the page's
 * navigation and an alert handler tied to this page.
 */
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrgDashboardSettingsPage : ContentPage
    {
        private readonly OrgDashboardSettingsViewModel _viewModel;

        public OrgDashboardSettingsPage()
        {
            InitializeComponent();

            _viewModel = new OrgDashboardSettingsViewModel(App.ApplicationService, Navigation, new AlertHandler(this));
            // The page's pickers and save toolbar button bind to this view model's lists, selected
            // indexes and SaveCommand.
            BindingContext = _viewModel;
        }
    }
}
