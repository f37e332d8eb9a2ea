/*
 * Code-behind for the journal tab. It builds the journal view model from the app's shared services
 * and shows one of three layouts, chosen by whether any controllers exist and whether one is
 * selected. It also opens a chart page for a tapped sensor statistic. The view model's Init runs
 * the first time the page appears with a controller selected. After that, messages about a changed
 * or refreshed controller run Init again on the main thread. On both paths, setLayoutVisibility
 * must first report that the journal layout is the one showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Areas.Login.Views;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Xamarin.Forms;
using Telerik.XamarinForms.Common;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Journal.Views
{
    public partial class JournalPage : CustomTabView
    {
        private readonly JournalViewModel _viewModel;
        
        /// <summary>
        /// Set only after the first Init completes. It keeps the controller-change path from
        /// starting Init before the page has appeared with a selected controller.
        /// </summary>
        private bool _isInitialized;

        public JournalPage(Page page)
        {
            Style = Styles.ContentPageStyle;

            _viewModel = new Elnorex.Mobile.Areas.Journal.ViewModels.JournalViewModel
                (
                new PageFactory(Navigation),
                Elnorex.Mobile.App.ApplicationService,
                Elnorex.Mobile.App.CloudApiClient,
                new SensorReadingFormatter(App.SensorReadingConverter),
                new AlertHandler(page)
                );

            // Assigned before InitializeComponent, so the XAML bindings see the view model as soon
            // as they are built.
            BindingContext = _viewModel;
            
            InitializeComponent();

            // Notifications coming from the containers page
            MessagingCenter.Subscribe<ControllersViewModel>(this, "CurrentContainerChanged", sender => Device.BeginInvokeOnMainThread(onCurrentControllerChanged));

            // Notifications coming from the organization dashboard
            MessagingCenter.Subscribe<OrgDashboardViewModel>(this, "CurrentContainerChanged", sender => Device.BeginInvokeOnMainThread(onCurrentControllerChanged));

            // Notifications coming from the container dashboard
            MessagingCenter.Subscribe<JavascriptApi>(this, "CurrentContainerChanged", sender => Device.BeginInvokeOnMainThread(onCurrentControllerChanged));
            
            // Notifications coming from the container profile
            MessagingCenter.Subscribe<IModulesService>(this, "CurrentControllerChanged", sender => Device.BeginInvokeOnMainThread(onCurrentControllerChanged));
            MessagingCenter.Subscribe<ControllerProfileViewModel>(this, "RefreshCurrentController", sender => Device.BeginInvokeOnMainThread(onCurrentControllerChanged));
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // A true result means a placeholder layout is showing, so no journal data is loaded.
            if (setLayoutVisibility())
            {
                return;
            }

            if (_isInitialized)
            {
                return;
            }

            await _viewModel.Init();
            
            _isInitialized = true;
        }

        /// <summary>
        /// Makes exactly one of three layouts visible: no controllers configured, controllers
        /// present but none selected, or the journal itself. Returns true in the two placeholder
        /// cases and false when the journal is visible.
        /// </summary>
        private bool setLayoutVisibility()
        {
            if (!App.ApplicationService.Controllers.Any())
            {
                JournalStackLayout.IsVisible = false;
                NoControllersConfiguredStackLayout.IsVisible = true;
                NoControllerSelectedStackLayout.IsVisible = false;
                return true;
            }

            if (App.ApplicationService.SelectedController == null)
            {
                JournalStackLayout.IsVisible = false;
                NoControllersConfiguredStackLayout.IsVisible = false;
                NoControllerSelectedStackLayout.IsVisible = true;
                return true;
            }
            JournalStackLayout.IsVisible = true;
            NoControllersConfiguredStackLayout.IsVisible = false;
            NoControllerSelectedStackLayout.IsVisible = false;

            return false;
        }

        private async void onCurrentControllerChanged()
        {
            if (setLayoutVisibility())
            {
                return;
            }
            
            // Before the first appearance, the later OnAppearing call runs Init, so a change
            // message alone does nothing more.
            if (!_isInitialized)
            {
                return;
            }

            await _viewModel.Init();
        }
        
        private async void sensorStatisticsListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            SensorStatisticViewModel sensorViewModel = e.Item as SensorStatisticViewModel;
            if (sensorViewModel == null)
                return;

            // Day or night comes from the row's icon file. Only the exact name sun.png maps to
            // Day, and any other file maps to Night.
            DayNightOption dayNight = sensorViewModel.IconImageSource.File == "sun.png" ? DayNightOption.Day : DayNightOption.Night;
            
            // A single-day selection passes null. A date range passes this sensor's statistics for
            // each day.
            var sensorStatisticsDictionary = _viewModel.StartDate != _viewModel.EndDate
                ? getSensorStatisticsDictionary(sensorViewModel.SensorId)
                : null;

            SensorStatisticChartPage page = new SensorStatisticChartPage(
                sensorViewModel, 
                _viewModel.StartDate, 
                dayNight, 
                sensorStatisticsDictionary, 
                _viewModel.AlertHandler);
            
            await Navigation.PushAsync(page);
        }

        /// <summary>
        /// Maps each selected data point's date to this sensor's statistics, or to null for a day
        /// that lacks them. ToDictionary throws on a repeated date, and SingleOrDefault throws if
        /// one day lists the sensor twice.
        /// </summary>
        private Dictionary<DateTime, SensorStatistics> getSensorStatisticsDictionary(Guid sensorId)
        {
            var sensorStatisticsDictionary = _viewModel.SelectedJournalDataPoints.ToDictionary(
                p => p.Date, 
                p => p.SensorStatisticses.SingleOrDefault(s => s.SensorId == sensorId));

            return sensorStatisticsDictionary;
        }

        private void settingsMenuItem_OnClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SettingsMenuPage());
        }
    }
}
