/*
 * The organisation dashboard: the latest readings of every controller of the selected organisation,
 * refreshed while the page is shown. Tapping a controller selects it; the toolbar opens the
 * dashboard's settings.
 */
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrgDashboardPage : ContentPage
    {
        private readonly OrgDashboardViewModel _viewModel;

        public OrgDashboardPage()
        {
            _viewModel = new OrgDashboardViewModel(App.ApplicationService, App.CloudApiClient);
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnDisappearing();
        }
    }
}
