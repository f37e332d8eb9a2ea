/*
 * Builds the delete-account view model from shared app services, this page's alert handler and its
 * navigation, binds it, then loads the layout.
 */
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

namespace Elnorex.Mobile.Views.Pages
{
    public partial class DeleteMyAccountPage : GradientContentPage
    {
        readonly DeleteMyAccountViewModel _viewModel;

        public DeleteMyAccountPage()
        {
            // Keeps content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
            _viewModel = new DeleteMyAccountViewModel(App.ApplicationService, App.CloudApiClient, new AlertHandler(this), Navigation);
            // Context is set before InitializeComponent, so the layout's bindings start against
            // the view model.
            BindingContext = _viewModel;
            InitializeComponent();
        }
    }
}
