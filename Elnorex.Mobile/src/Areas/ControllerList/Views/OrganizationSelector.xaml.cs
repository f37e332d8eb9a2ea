/*
 * Creates its own view model from the supplied application service and makes it the binding source
 * for the XAML location picker.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Elnorex.Mobile.Services;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationSelector : ContentView
    {
        Areas.ControllerList.ViewModels.OrganizationSelectorViewModel viewModel;

        public OrganizationSelector(IApplicationService applicationService)
        {
            InitializeComponent();
            viewModel = new Areas.ControllerList.ViewModels.OrganizationSelectorViewModel(applicationService);
            // The picker reads Organizations one way and writes the chosen item back to
            // SelectedOrganization.
            BindingContext = viewModel;
        }
    }
}
