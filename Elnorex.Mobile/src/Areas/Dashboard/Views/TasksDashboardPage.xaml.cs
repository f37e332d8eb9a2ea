/*
 * Builds the manual-tasks dashboard: the constructor wires a tasks updater and a view model.
 * Changes to the view model's task collection, and "ManualTasksUpdated" messages from rule group
 * or task detail view models, rebuild the task list on the main thread. The updater runs only
 * while the page is visible and a task collection exists, and this rule is recomputed on
 * appearing, on disappearing and on each collection change. While the page is visible, a
 * half-second timer ticks the view model on the main thread; leaving the page or pressing back
 * disposes it. Touch input to the scroll view is blocked while a "ThrottleIsUpdating" message
 * carries true.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

using Xamarin.Forms;

using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Models;
using Elnorex.Services;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    public class TasksDashboardPage : DashboardPage
    {
        #region Properties 

        private readonly TasksDashboardViewModel _viewModel;

        #endregion

        #region Declarations

        private bool isVisible;

        /// <summary>
        /// Null whenever the page is not showing, so OnAppearing knows to create a new timer.
        /// </summary>
        private Timer _updateDurationTimer;
        
        #endregion

        #region Constructors

        public TasksDashboardPage(Page page)
        {
            _pageLoadOnSensorReadings = false;
            
            _updateFailedLabel.Text =
                "The status of manual tasks on this device could not be retrieved. Please verify the controller is online and operating correctly.";
            
            AlertHandler alertHandler = new AlertHandler(page);
            
            DevicesDashboardService devicesDashboardService = new DevicesDashboardService(
                App.ApplicationService,
                App.ControllerService,
                new SensorReadingFormatter(App.SensorReadingConverter),
                alertHandler,
                ScrollView
            );

            IManualTasksUpdater manualTasksUpdater = App.ManualTasksUpdater;

            if (manualTasksUpdater == null)
            {
                manualTasksUpdater = new ManualTasksUpdater(
                    devicesDashboardService
                );
            }

            _viewModel = new TasksDashboardViewModel(
                manualTasksUpdater,
                App.ApplicationService,
                App.CloudApiClient,
                alertHandler,
                App.ControllerService
            );

            // Handled by recomputing the updater flag and then sending
            // "EnvironmentRefreshCompleted".
            _viewModel.ManualTaskViewModelsChanged += ManualTaskViewModelsChanged;

            ViewModel = _viewModel;

            ViewModel.PropertyChanged += viewModel_OnPropertyChanged;

            // Both subscriptions use the same message name for two sender types, and each triggers
            // a full reload of the task list.
            MessagingCenter.Subscribe<RuleGroupViewModel>(
                this,
                "ManualTasksUpdated",
                (RuleGroupViewModel sender) => {
                    refreshManualTasks();
                }
            );
            
            MessagingCenter.Subscribe<ManualTaskDetailsViewModel>(
                this,
                "ManualTasksUpdated",
                (ManualTaskDetailsViewModel sender) => {
                    refreshManualTasks();
                }
            );
            
            MessagingCenter.Subscribe<DeviceStateViewModel, bool>(
                this, 
                "ThrottleIsUpdating", 
                (sender, b) =>
                {
                    // True makes the scroll view ignore touches; false restores them.
                    ScrollView.InputTransparent = b;
                }
            );
            
            ViewModel.Init();
	    }

        private void refreshManualTasks()
        {
            // Runs on the main thread because it rebuilds child views; the view model is refreshed
            // first so addManualTasks reads the new collection.
            Device.BeginInvokeOnMainThread(() =>
            {
                _viewModel.refreshManualTasks();
                addManualTasks();
            });
        }

        #endregion

        #region Overridden Methods

        public override void OnAppearing()
        {
            base.OnAppearing();

            isVisible = true;

            // Set true and then immediately recomputed, so it stays true only if a task collection
            // already exists.
            _viewModel.ManualTasksUpdater.Enabled = true;

            UpdateManualTaskUpdaterEnabledFlag();

            if (_updateDurationTimer == null)
            {
                // A due time of 0 fires the first tick at once, then every 500 ms; the null check
                // keeps a second OnAppearing from starting a second timer.
                _updateDurationTimer = new Timer(updateDuration, null, 0, 500);
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            isVisible = false;

            _viewModel.ManualTasksUpdater.Enabled = false;

            UpdateManualTaskUpdaterEnabledFlag();

            if (_updateDurationTimer != null)
            {
                // Nulled after disposal so OnBackButtonPressed, which disposes it too, skips it
                // and OnAppearing can recreate it.
                _updateDurationTimer.Dispose();

                _updateDurationTimer = null;
            }

        }

        private void ManualTaskViewModelsChanged(object sender, EventArgs e)
        {
            UpdateManualTaskUpdaterEnabledFlag();

            // The null-conditional skips the message when no application service is set.
            _viewModel._applicationService?.SendMessage(this, "EnvironmentRefreshCompleted");
        }

        private void UpdateManualTaskUpdaterEnabledFlag()
        {
            // For example, a visible page with a null collection gives false, so the updater stays
            // off until ManualTaskViewModelsChanged fires with a collection.
            _viewModel.ManualTasksUpdater.Enabled = (isVisible && _viewModel.ManualTaskViewModels != null);
        }
        
        #endregion

        #region Methods

        private void viewModel_OnPropertyChanged(object sender,
                PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "ManualTaskViewModels")
            {
                // Rebuilt on the main thread because the handler replaces child views.
                Device.BeginInvokeOnMainThread(() => addManualTasks());
            }
        }

        protected override void setPageToLoading()
        {
            base.setPageToLoading();
        }

        private void addManualTasks()
        {
            ManualTasksStackLayout.Children.Clear();
            
            // A null collection leaves the list empty and the loading and failure layouts as they
            // were.
            if (_viewModel.ManualTaskViewModels == null) return;

            // The list is shown only if the activity layout is hidden, so tasks built while it
            // shows stay hidden.
            var currentVisibility = !_activityStackLayout.IsVisible;
            
            if (_viewModel.ManualTaskViewModels != null && _viewModel.ManualTaskViewModels.Any())
            {
                ManualTasksStackLayout.IsVisible = true;

                StackLayout manualTasksInnerStackLayout = new StackLayout
                {
                    Spacing = 0
                };

                // Tasks are shown alphabetically by display name, inside one inner stack with no
                // spacing.
                foreach (ManualTaskViewModel manualTaskViewModel in _viewModel.ManualTaskViewModels.OrderBy(m => m.DisplayName))
                {
                    manualTasksInnerStackLayout.Children.Add(new ManualTaskStackLayout(manualTaskViewModel));
                }

                ManualTasksStackLayout.Children.Add(manualTasksInnerStackLayout);
                ManualTasksStackLayout.IsVisible = currentVisibility;
                ManualTasksStackLayout.ForceLayout();
            }

            else
            {
                var label = new Label()
                {
                    Text = "There are no manual tasks for this controller."
                };

                // This local shadows the field of the same name, which is why the lines below
                // reach the field through this.
                var ManualTasksStackLayout = new StackLayout
                {
                    Padding = Styles.ThinPadding,

                    Children =
                    {
                        label
                    }
                };

                // An empty collection is treated as a finished load, so the failure and activity
                // layouts are hidden before the message appears.
                _updateFailedStackLayout.IsVisible = false;
                _activityStackLayout.IsVisible = false;
                this.ManualTasksStackLayout.Children.Add(ManualTasksStackLayout);
                this.ManualTasksStackLayout.IsVisible = currentVisibility;
                this.ManualTasksStackLayout.ForceLayout();
            }
        }

        private void updateDuration(Object state)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_viewModel != null)
                {
                    _viewModel.Tick();
                }
            });
        }

        #endregion

        #region Overriden Methods

        public override void OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // Leaving via back disposes the timer as OnDisappearing does; either order is harmless
            // because both null it.
            if (_updateDurationTimer != null)
            {
                _updateDurationTimer.Dispose();

                _updateDurationTimer = null;
            }
        }

        #endregion
	}
}
