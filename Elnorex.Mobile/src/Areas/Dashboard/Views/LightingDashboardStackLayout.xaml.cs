/*
 * Keeps a lighting dashboard view bound to its view model and reloads it when other screens
 * announce changes. The constructor sets the binding context, builds the XAML, subscribes to
 * several MessagingCenter messages and then triggers a first Refresh on the view model. Every
 * subscribed message ends in the same call, refreshLightingDashboard, which simply delegates to
 * the view model's Refresh. Clear is separate and only detaches the chart series from their data.
 */
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Models;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightingDashboardStackLayout
    {
        readonly LightingDashboardViewModel _viewModel;
        
        public LightingDashboardStackLayout(LightingDashboardViewModel lightingDashboardViewModel)
        {
            _viewModel = lightingDashboardViewModel;
            // The binding context is assigned before InitializeComponent, so bindings created
            // while the XAML loads already resolve against this view model.
            BindingContext = _viewModel;

            InitializeComponent();   
            
            // MessagingCenter matches on both sender type and message text, so the same
            // "CurrentContainerChanged" message needs one subscription per type that may publish
            // it.
            MessagingCenter.Subscribe<ControllersViewModel>(this, "CurrentContainerChanged", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<OrgDashboardViewModel>(this, "CurrentContainerChanged", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<JavascriptApi>(this, "CurrentContainerChanged", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<IModulesService>(this, "CurrentControllerChanged", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "CurrentControllerChanged", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "DeviceRegistrationSucceeded", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<ScheduleDetailsViewModel>(this, "SchedulesUpdated", sender => refreshLightingDashboard());
            MessagingCenter.Subscribe<ControllerProfileViewModel>(this, "RefreshCurrentController", sender => refreshLightingDashboard());

            // An initial load is run here, so the dashboard shows data before any of the messages
            // above arrive.
            _viewModel.Refresh();

        }

        public void Clear()
        {
            // Setting each series' ItemsSource to null empties StyledDateTimeChart; the series
            // themselves stay in place and can be given data again.
            foreach (var cartesianSeries in StyledDateTimeChart.Series)
            {
                cartesianSeries.ItemsSource = null;
            }
        }

        private void refreshLightingDashboard()
        {
            _viewModel.Refresh();
        }
    }
}
