/*
 * Builds the sensors dashboard: the constructor wires a readings updater, a view model and a
 * property-change listener. Each later change to the view model's lighting, module or camera
 * collection makes the page discard and rebuild the matching stack layout. Appearing and
 * disappearing raise and lower the updater's enabled counter, so each OnAppearing must be matched
 * by one OnDisappearing. When the gauges dashboard is in use, orientation changes toggle the
 * navigation bar and refresh the selected container. Modules are laid out in list order, and a
 * group header is inserted whenever the group name changes from the previous named module's.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Areas.Cameras.Views;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Models;
using Elnorex.Services;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    public class SensorsDashboardPage : DashboardPage
    {
        #region Properties 

        private readonly SensorsDashboardViewModel _viewModel;

        #endregion

        #region Declarations

        /// <summary>
        /// Kept for building gauge views in updateModules; the alert handler is given the same
        /// page.
        /// </summary>
        private Page _page;

        /// <summary>
        /// Starts true, so a first size allocation in portrait changes nothing, while a first
        /// allocation in landscape hides the navigation bar.
        /// </summary>
        private bool _isPortrait = true;

        #endregion

        #region Constructors

        public SensorsDashboardPage(Page page)
        {
            this._page = page;

            SensorsDashboardService sensorsDashboardService = new SensorsDashboardService(
                App.ControllerService,
                App.SensorReadingConverter,
                SensorReadingFormatter
            );

            // A shared updater from App is used when present; otherwise one is built over this
            // page's own service.
            ISensorReadingsUpdater sensorReadingsUpdater = App.SensorReadingsUpdater;

            if (sensorReadingsUpdater == null)
            {
                sensorReadingsUpdater = new SensorReadingsUpdater(
                    sensorsDashboardService,
                    true
                );
            }

            _viewModel = new SensorsDashboardViewModel(
                sensorReadingsUpdater,
                App.ApplicationService,
                App.CloudApiClient,
                SensorReadingFormatter,
                new AlertHandler(page),
                Navigation,
                App.DateTimeFormatter,
                App.TimeZoneService
            );

            // The handler is attached before Init so that collection changes raised during
            // initialisation already rebuild the layouts.
            ViewModel = _viewModel;

            ViewModel.PropertyChanged += viewModel_OnPropertyChanged;

            ViewModel.Init();
        }

        #endregion

        #region Overridden Methods

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Increments rather than setting a flag, so the updater stays enabled while any page
            // holding it is still showing; OnDisappearing undoes exactly one increment.
            _viewModel.SensorReadingsUpdater.IncrementEnabledCounter();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _viewModel.SensorReadingsUpdater.DecrementEnabledCounter();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            if (!App.ApplicationService.UseGaugesDashboard) return;
            
            // Negative sizes arrive before the page is measured and would otherwise be read as an
            // orientation.
            if (width < 0.0 || height < 0.0) return;
            
            var isPortrait = height > width;
            
            // Acts only when the orientation flips: 400x800 followed by 800x400 hides the bar
            // once, and repeated landscape allocations are ignored.
            if (isPortrait == _isPortrait) return;

            NavigationPage.SetHasNavigationBar(this, isPortrait);
            
            _isPortrait = isPortrait;
            
            _viewModel.RefreshSelectedContainer();
        }
        
        #endregion

        #region Methods

        private void updateLightingDashboards()
        {
            try
            {
                // Each old dashboard layout is cleared before removal so it releases its contents;
                // any exception in this teardown is swallowed and the rebuild still runs.
                foreach (View view in LightingDashboardsStackLayout.Children)
                {
                    LightingDashboardStackLayout lightingDashboardStackLayout = view as LightingDashboardStackLayout;

                    if (lightingDashboardStackLayout != null) lightingDashboardStackLayout.Clear();
                }

                LightingDashboardsStackLayout.Children.Clear();
            }
            catch (Exception) { }
            
            // A null collection leaves the area empty, with no placeholder text.
            if (_viewModel.LightingDashboardViewModels == null) return;

            foreach(var lightingDashboardViewModel in _viewModel.LightingDashboardViewModels)
            {
                LightingDashboardsStackLayout.Children.Add(
                    new LightingDashboardStackLayout(
                        lightingDashboardViewModel
                    )
                );
            }
        }

        private void updateModules()
        {
            try
            {
                ModulesStackLayout.Children.Clear();
            }
            catch(Exception)
            {}
                        
            if (_viewModel.ModuleSensorsViewModels != null)
            {
                // Maps each non-empty group name to all of its modules, wherever they sit in the
                // list, so a header receives the whole group.
                var moduleGroups = _viewModel.ModuleSensorsViewModels
                    .Where(m => !String.IsNullOrEmpty(m.GroupName))
                    .GroupBy(m => m.GroupName)
                    .ToDictionary(
                        m => m.Key,
                        m => m.ToList()
                    );
                
                string lastGroupName = null;
                
                foreach (var moduleSensorsViewModel in _viewModel.ModuleSensorsViewModels)
                {
                    var groupName = moduleSensorsViewModel.GroupName;

                    // Headers are emitted on a change from the previous named module, not once per
                    // group. Names A, A, B, A yield headers A, B, A, and both A headers get all
                    // three A modules. Modules without a name leave lastGroupName unchanged, so A,
                    // unnamed, A yields one header. Whitespace-only names get no header.
                    if (!String.IsNullOrWhiteSpace(groupName) && groupName != lastGroupName)
                    {
                        List<ModuleSensorsViewModel> moduleSensorsViewModels = null;

                        if (moduleGroups.ContainsKey(groupName))
                        {
                            moduleSensorsViewModels = moduleGroups[groupName];
                        }
                        
                        ModulesStackLayout.Children.Add(new ModuleSensorsGroupHeader(groupName, moduleSensorsViewModels));

                        lastGroupName = groupName;
                    }
                    
                    // The setting is read for each module; gauge views get the page passed to the
                    // constructor, and list views get the view model and navigation.
                    if (!App.ApplicationService.UseGaugesDashboard)
                    {
                        ModulesStackLayout.Children.Add(new ModuleSensorsStackLayout(moduleSensorsViewModel, _viewModel, Navigation));
                    }
                    else
                    {
                        ModulesStackLayout.Children.Add(new ModuleGaugesView(moduleSensorsViewModel, _page));
                    }
                }
            }
            
            // Reached only when the collection exists but is empty, because each module adds at
            // least one child; a null collection leaves the area blank.
            if (!ModulesStackLayout.Children.Any() && _viewModel.ModuleSensorsViewModels != null)
            {
                var label = new Label()
                {
                    Text = "There are no sensors assigned to this controller."
                };

                var moduleSensorsStackLayout = new StackLayout
                {
                    Padding = Styles.ThinPadding,

                    Children =
                    {
                        label
                    }
                };

                ModulesStackLayout.Children.Add(moduleSensorsStackLayout);

                if (_viewModel.ModuleSensorsViewModels != null)
                {
                    ShowNoDevicesOrSensorsLayout();
                }
            }
        }

        private void updateNestCameras()
        {
            try
            {
                NestCamerasStackLayout.Children.Clear();
            }
            catch (Exception) { }

            if (_viewModel.NestCameraViewModels == null) return;

            foreach (NestCameraViewModel nestCameraViewModel in _viewModel.NestCameraViewModels.OrderBy(m => m.NestCamera.name))
            {
                NestCamerasStackLayout.Children.Add(new NestCameraView()
                {
                    BindingContext = nestCameraViewModel
                });
            }
        }
        
        #endregion

        #region Event Handlers
        
        private void viewModel_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "LightingDashboardViewModels":
                    updateLightingDashboards();
                    break;
                case "ModuleSensorsViewModels":
                    // Only module changes are marshalled to the main thread; lighting and camera
                    // rebuilds run on whichever thread raised the event.
                    Device.BeginInvokeOnMainThread(() => updateModules());
                    break;
                case "NestCameraViewModels":
                    updateNestCameras();
                    break;
            }
        }

        #endregion
    }
}
