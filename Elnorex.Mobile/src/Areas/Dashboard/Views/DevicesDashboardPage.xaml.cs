/*
 * Hosts the device dashboard: it builds the dashboard service and view model, then rebuilds one
 * module layout per module view model whenever the view model raises a change for
 * ModuleDevicesViewModels. The shared device-states updater runs while the page is shown and stops
 * when it is hidden. A "ThrottleIsUpdating" message from a device row sets the scroll view's
 * InputTransparent flag to the bool it carries.
 */
using System;
using System.Linq;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Models;
using Elnorex.Services;
using Elnorex.Mobile.Services;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{       
    public class DevicesDashboardPage : DashboardPage
    {
        private readonly DevicesDashboardViewModel _viewModel;

        public DevicesDashboardPage(Page page)
        {
            var alertHandler = new AlertHandler(page);
            var devicesDashboardService = new DevicesDashboardService(
                App.ApplicationService,
                App.ControllerService,
                new SensorReadingFormatter(App.SensorReadingConverter),
                alertHandler,
                ScrollView);
            // An updater already held by App is reused; a new one is created only when App has
            // none.
            var deviceStatesUpdater = App.DeviceStatesUpdater ?? new DeviceStatesUpdater(devicesDashboardService, true);
            _viewModel = new DevicesDashboardViewModel(deviceStatesUpdater, App.ApplicationService, App.CloudApiClient, alertHandler, App.ControllerService);
            ViewModel = _viewModel;
            ViewModel.PropertyChanged += viewModel_OnPropertyChanged;
            // Sets the scroll view's InputTransparent to the bool sent with each
            // "ThrottleIsUpdating" message from a DeviceStateViewModel.
            MessagingCenter.Subscribe<DeviceStateViewModel, bool>(this, "ThrottleIsUpdating",
                (sender, b) =>
                {
                    ScrollView.InputTransparent = b;
                });
            // Init runs after the PropertyChanged handler is attached, so a module list raised
            // during Init still triggers a rebuild.
            ViewModel.Init();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();           
            _viewModel.DeviceStatesUpdater.Enabled = true;
        }
        public override void OnDisappearing()
        {
            base.OnDisappearing();            
            _viewModel.DeviceStatesUpdater.Enabled = false;
        }

        /// <summary>
        /// Ignores every property except ModuleDevicesViewModels, and moves the rebuild onto the
        /// main thread because it changes the page's children.
        /// </summary>
        private void viewModel_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ModuleDevicesViewModels))
            {      
                Device.BeginInvokeOnMainThread(() =>
                {              
                    addModuleDevices();
                });
            }
        }

        /// <summary>
        /// If the rebuild added nothing, because the list was null or empty, a single message row
        /// is added and the no-devices layout is shown.
        /// </summary>
        private void addModuleDevices()
        {           
            addModules();
            if (!ModulesStackLayout.Children.Any())
            {
                var label = new Label { Text = "There are no devices assigned to this controller." };
                var stackLayout= new StackLayout
                {
                    Padding = Styles.ThinPadding,
                    Children = {label}
                };

                ModulesStackLayout.Children.Add(stackLayout);
                ShowNoDevicesOrSensorsLayout();
            }            
        }

        private void addModules()
        {
            try
            {
                // Any exception from clearing is swallowed, so the rebuild continues either way.
                ModulesStackLayout.Children.Clear();
            }
            catch (Exception)
            {
                // ignored
            }

            // A null list leaves the layout empty, which addModuleDevices then reports as having
            // no devices.
            if (_viewModel.ModuleDevicesViewModels == null)
            {
                return;
            }
            
            foreach (var moduleDevicesViewModel in _viewModel.ModuleDevicesViewModels)
            {
                var layout = new ModuleDevicesStackLayout(moduleDevicesViewModel);
                ModulesStackLayout.Children.Add(layout);
            }
        }
    }
}
