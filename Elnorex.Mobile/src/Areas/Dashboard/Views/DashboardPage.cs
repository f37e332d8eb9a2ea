/*
 * Serves as the shared base for the sensor, device and task dashboard pages. It builds one
 * scrolling column of status and content sections and moves it between a loading state and a
 * content state in response to MessagingCenter messages. Each page subscribes when constructed,
 * and a static map keeps at most one registered instance per concrete page type. A refresh runs in
 * three steps: a "started" message shows the spinner and sets a pending flag. A matching
 * "completed" message then reveals the content sections and clears the flag, while repeated
 * "failed" messages eventually show an unreachable-controller notice. Controller-change messages
 * re-point the view model at the currently selected controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Models.Api;
using Elnorex.Models.Settings;
using Elnorex.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Device = Xamarin.Forms.Device;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ScrollView = Xamarin.Forms.ScrollView;
using VisualElement = Xamarin.Forms.VisualElement;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    /// <summary>
    /// Abstract base for the concrete dashboards. Every member that uses ViewModel dereferences it
    /// without a null check, and this class never assigns it, so a subclass has to set it before
    /// any message handler or OnAppearing runs.
    /// </summary>
    public abstract class DashboardPage : CustomTabView
    {
        /// <summary>
        /// Maps each concrete runtime type to the instance that most recently ran Subscribe.
        /// Subscribe uses it to unsubscribe the earlier instance of the same type, so constructing
        /// a second sensors page removes the first sensors page's handlers.
        /// </summary>
        private static Dictionary<Type, DashboardPage> currentDashboardPages = new Dictionary<Type, DashboardPage>();
        /// <summary>
        /// Built once from the app-wide App.SensorReadingConverter and kept for subclasses to
        /// format readings with.
        /// </summary>
        protected readonly SensorReadingFormatter SensorReadingFormatter;
        protected readonly ScrollView ScrollView;
        /// <summary>
        /// These content sections start hidden. setPageToLoading hides them again, and a successful
        /// onEnvironmentRefreshCompleted shows them.
        /// </summary>
        protected readonly StackLayout LightingDashboardsStackLayout;
        protected readonly StackLayout ModulesStackLayout;
        protected readonly StackLayout ManualTasksStackLayout;
        protected readonly StackLayout NestCamerasStackLayout;
        protected readonly StackLayout NoContainersStackLayout;

        /// <summary>
        /// The visibility of this spinner section also acts as the page's "loading" marker.
        /// onSensorReadingsUpdateFailed and onEnvironmentRefreshCompleted do nothing unless it is
        /// visible.
        /// </summary>
        protected readonly StackLayout _activityStackLayout;
        protected readonly StackLayout _updateFailedStackLayout;
        protected readonly Label _updateFailedLabel;
        /// <summary>
        /// Counts failures while loading. setPageToLoading resets it to zero.
        /// </summary>
        private int _updateFailedCount = 0;
        /// <summary>
        /// Set by a refresh-started message and cleared only when a completed message is accepted.
        /// A completed message that arrives while it is false is ignored.
        /// </summary>
        private bool _refreshPending = false;

        /// <summary>
        /// Set by the concrete dashboards. RefreshSelectedController, updatedSelectedController and
        /// the completion handler read and write the selection through it.
        /// </summary>
        protected DashboardViewModel ViewModel { get; set; }

        /// <summary>
        /// These three type tests choose which per-dashboard refresh messages Subscribe registers
        /// for this instance.
        /// </summary>
        public bool IsSensorDashboard
        {
            get { return this is SensorsDashboardPage; }
        }

        public bool IsDevicesDashboard
        {
            get { return this is DevicesDashboardPage; }
        }

        public bool IsTasksDashboard
        {
            get { return this is TasksDashboardPage; }
        }

        /// <summary>
        /// When true, every refresh-started message returns the page to its loading layout.
        /// Subclasses can clear it so that refreshes happen without hiding content.
        /// </summary>
        protected bool _pageLoadOnSensorReadings = true;

        protected DashboardPage()
        {
            // Keeps content out of the iOS notch and home-indicator areas.
            On<iOS>().SetUseSafeArea(true);
            SensorReadingFormatter = new SensorReadingFormatter(App.SensorReadingConverter);

            Style = Styles.ContentPageStyle;

            // The settings icon pushes the settings menu onto this page's own navigation stack.
            ToolbarItems.Add(new ToolbarItem
            {
                IconImageSource = "settings.png",
                Command = new AsyncCommand(async () =>
                {
                    await Navigation.PushAsync(new SettingsMenuPage());
                })
            });
            
            NavigationPage.SetBackButtonTitle(this, "Home");

            // The spinner section is visible from construction, so the page starts in the loading
            // state until a refresh completes or HideActivityIndicator is called.
            _activityStackLayout = new StackLayout
            {
                Padding = Styles.ThinPadding,
                Children = { new ActivityIndicator { IsRunning = true } }
            };

            LightingDashboardsStackLayout = new StackLayout
            {
                IsVisible = false
            };

            ModulesStackLayout = new StackLayout
            {
                IsVisible = false,
                Spacing = 0
            };

            ManualTasksStackLayout = new StackLayout
            {
                IsVisible = false
            };

            NestCamerasStackLayout = new StackLayout
            {
                IsVisible = false
            };

            // Shown when the app has no registered controllers. OnAppearing,
            // RefreshSelectedController and the completion handler toggle it.
            NoContainersStackLayout = new StackLayout
            {
                Padding = Styles.ThinPadding,
                IsVisible = false,
                Children = {new Label
                {
                    Text = ErrorMessages.NoControllersRegistered,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                }}
            };

            // Kept as a field next to its container, so the failure message can be shown without
            // rebuilding the label.
            _updateFailedLabel = new Label
            {
                Text = ErrorMessages.ControllerCouldNotBeReached,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            _updateFailedStackLayout = new StackLayout
            {
                Padding = Styles.ThinPadding,
                IsVisible = false,
                Children = {_updateFailedLabel}
            };

            var customLogoFilenameImage = new Image
            {
                HeightRequest = 150,
                Aspect = Aspect.AspectFit,
            };

            // Both logo bindings resolve against the page's BindingContext, which this class never
            // sets.
            customLogoFilenameImage.SetBinding(Image.SourceProperty, "CustomLogoFilename");

            var customLogoFilenameStackLayout = new StackLayout
            {
                Padding = Styles.StandardPaddingThickness,
                Children =
                {
                    customLogoFilenameImage
                }
            };
            customLogoFilenameStackLayout.SetBinding(VisualElement.IsVisibleProperty, "CustomLogoIsVisible");

            // The child order fixes the vertical order on screen: status messages and the spinner
            // at the top, then modules, manual tasks, lighting and cameras, with the custom logo
            // last.
            ScrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        NoContainersStackLayout,
                        _updateFailedStackLayout,
                        _activityStackLayout,
                        ModulesStackLayout,
                        ManualTasksStackLayout,
                        LightingDashboardsStackLayout,
                        NestCamerasStackLayout,
                        customLogoFilenameStackLayout
                    }
                }
            };

            Content = ScrollView;

            // Runs last in the constructor, so every layout field already exists before any
            // handler can touch it.
            Subscribe(this);
        }

        /// <summary>
        /// With at least one controller, the subscription check starts. With none, the page leaves
        /// the loading state and shows the no-controllers message instead.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            if (App.ApplicationService.Controllers.Any())
            {
                // The returned Task is not awaited, so OnAppearing returns while the cloud request
                // is still in flight.
                CheckIfRequiresSubscription();
            }
            else
            {
                NoContainersStackLayout.IsVisible = true;
                _activityStackLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// The flag is cleared before the network call, so appearances during the request skip the
        /// check. Any exception restores it, so the next appearance tries again. A successful run
        /// leaves it false.
        /// </summary>
        private async Task CheckIfRequiresSubscription()
        {
            if (App.ApplicationService.NeedToCheckSubscription)
            {
                try
                {
                    App.ApplicationService.NeedToCheckSubscription = false;

                    IEnumerable<ControllerResponse> controllers =
                        await App.CloudApiClient.GetControllers();

                    await App.ApplicationService.CheckIfRequiresSubscription(controllers, ViewModel.AlertHandler,
                        new PageFactory(Navigation));
                }
                catch (Exception)
                {
                    App.ApplicationService.NeedToCheckSubscription = true;
                }
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the page, and then removes the page's
        /// MessagingCenter registrations.
        /// </summary>
        ~DashboardPage()
        {
            UnSubscribe(this);
        }

        /// <summary>
        /// Chooses the selection in three cases. With no stored current container, it picks the
        /// first registered controller: for controllers [A, B], SelectedContainerGuid becomes A's
        /// Id. A stored container whose Guid differs from the view model's is synced through
        /// updatedSelectedController. A matching Guid only refreshes the data of the container
        /// already selected.
        /// </summary>
        protected void RefreshSelectedController()
        {
            //If no controller is already selected we should set one to be chosen next
            if (ApplicationSettings.CurrentContainer == null)
            {
                // Cleared first, so the guid stays null when no controllers are registered.
                ViewModel.SelectedContainerGuid = null;

                //If there are registered controllers we set the first one, if not there wont be any to set
                if (App.ApplicationService.Controllers.Any())
                {
                    ViewModel.SelectedContainerGuid = App.ApplicationService.Controllers.FirstOrDefault()?.Id;
                }
                else
                {
                    NoContainersStackLayout.IsVisible = true;
                }
            }
            else if (ViewModel.SelectedContainerGuid != ApplicationSettings.CurrentContainer.Guid)
            {
                // a controller selected meanwhile (a registration) is the one refreshed
                updatedSelectedController();
            }
            else
            {
                ViewModel.RefreshSelectedContainer();
            }
        }

        /// <summary>
        /// Reloads the selected container without re-checking which controller is selected.
        /// </summary>
        private void onRefreshCurrentController()
        {
            ViewModel.RefreshSelectedContainer();
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the counter only rises while the spinner is showing.
        /// The first and second failures change nothing visible, and the third shows the notice. It
        /// stays shown until setPageToLoading or a successful completion hides it.
        /// </summary>
        private void onSensorReadingsUpdateFailed()
        {
            if (_activityStackLayout.IsVisible && ++_updateFailedCount >= 3)
            {
                _updateFailedStackLayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Called on the main thread for every started message this page is registered for.
        /// </summary>
        private void onSensorReadingsUpdateStarted()
        {
            if (_pageLoadOnSensorReadings)
            {
                setPageToLoading();
            }

            // The pending flag is a single boolean, so several starts before one completion need
            // only one accepted completion to clear it.
            if (_refreshPending)
            {
                //no need to start multiple refreshes
                return;
            }
            _refreshPending = true;
        }

        /// <summary>
        /// Applies a finished refresh on the main thread. Unlike the other handlers, the completion
        /// subscriptions call this method directly, so it does its own main-thread marshalling. It
        /// acts only while the page is loading and a refresh is pending.
        /// </summary>
        private void onEnvironmentRefreshCompleted(ICollection<string> moduleSerialNumbers, string source)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_activityStackLayout.IsVisible && _refreshPending)
                {
                    // A null or empty serial list skips the ownership test and goes straight to
                    // showing the content.
                    if (moduleSerialNumbers != null && moduleSerialNumbers.Any())
                    {
                        IEnumerable<string> viewModelSerialNumbers = null;

                        // The source string picks the view-model collection to compare against.
                        // For sensors it is each SerialNumber, for devices all SerialNumbers
                        // flattened, and for tasks each Id as a string. A missing collection
                        // becomes an empty array, which can never match.
                        switch (source)
                        {
                            case "sensors":
                                viewModelSerialNumbers = ViewModel.ModuleSensorsViewModels?.Select(
                                                             (ModuleSensorsViewModel m) => m.SerialNumber) ??
                                                         new string[0];
                                break;
                            case "devices":
                                viewModelSerialNumbers =
                                    ViewModel.ModuleDevicesViewModels?.SelectMany(
                                        (ModuleDevicesViewModel m) => m.SerialNumbers) ?? new string[0];
                                break;
                            case "tasks":
                                viewModelSerialNumbers = ViewModel.ManualTaskViewModels?.Select(
                                                             (ManualTaskViewModel m) => m.Id.ToString()) ??
                                                         new string[0];
                                break;
                        }

                        // No overlap means the result does not belong to what this page shows. For
                        // example, the message carries ["S1"] while the view model holds ["S2"].
                        // The page then stays in its loading state with the refresh still pending,
                        // and only the no-controllers message is brought in line.
                        if (!viewModelSerialNumbers.Any(moduleSerialNumbers.Contains))
                        {
                            //we have dashboards but there are no modules
                            if (App.ApplicationService.Controllers != null)
                            {
                                bool containersIsVisible = App.ApplicationService.Controllers.Any();
                                // Visibility equal to "controllers exist" is the inconsistent
                                // state, so it is flipped. With controllers present and the
                                // message visible, the message is hidden.
                                if (containersIsVisible == this.NoContainersStackLayout.IsVisible)
                                {
                                    NoContainersStackLayout.IsVisible = !containersIsVisible;
                                    NoContainersStackLayout.ForceLayout();
                                }
                            }

                            return;
                        }
                    }

                    // The accepted result leaves the loading state. The content sections appear
                    // only when the controller list is non-null and non-empty. Lighting follows
                    // the service's flag regardless of how many controllers there are.
                    _updateFailedStackLayout.IsVisible = false;
                    _activityStackLayout.IsVisible = false;

                    ObservableCollection<ControllerResponse> containers = App.ApplicationService.Controllers;
                    NoContainersStackLayout.IsVisible =
                        containers == null || containers.Any() == false;

                    LightingDashboardsStackLayout.IsVisible = App.ApplicationService.LightingControllerIsSelected;

                    ModulesStackLayout.IsVisible = containers != null && containers.Any();
                    ManualTasksStackLayout.IsVisible = containers != null &&
                                                       containers.Any();
                    NestCamerasStackLayout.IsVisible = containers != null && containers.Any();

                    // Forces the toggled sections to be measured and arranged again straight away.
                    ModulesStackLayout.ForceLayout();
                    ManualTasksStackLayout.ForceLayout();
                    NoContainersStackLayout.ForceLayout();
                    // Cleared last, so later completed messages are ignored until another refresh
                    // starts.
                    _refreshPending = false;
                }
            });
        }

        /// <summary>
        /// Resets the page to its loading layout: the failure counter starts over, the notice and
        /// content sections are hidden, and the spinner is shown. The no-controllers message keeps
        /// its current visibility. The method is virtual so subclasses can hide their own sections
        /// too.
        /// </summary>
        protected virtual void setPageToLoading()
        {
            _updateFailedCount = 0;
            _updateFailedStackLayout.IsVisible = false;
            _activityStackLayout.IsVisible = true;
            ModulesStackLayout.IsVisible = false;
            ManualTasksStackLayout.IsVisible = false;
            NestCamerasStackLayout.IsVisible = false;
            LightingDashboardsStackLayout.IsVisible = false;
        }

        /// <summary>
        /// Finds the controller whose Id equals the selected controller's Guid. A null
        /// SelectedController matches no controller that has a non-null Id.
        /// </summary>
        private void updatedSelectedController()
        {
            ObservableCollection<ControllerResponse> controllers =
                App.ApplicationService.Controllers;
            ControllerResponse currentController = controllers.FirstOrDefault(c =>
                c.Id == App.ApplicationService.SelectedController?.Guid
            );

            // FirstOrDefault returns either an element of the list or null, so this branch is
            // taken when a match was found. Otherwise the view model's selection is cleared.
            if (controllers.Contains(currentController))
            {
                ViewModel.SelectedContainerGuid = currentController?.Id;
            }
            else
            {
                ViewModel.SelectedContainerGuid = null;
            }
            
            // The controller group is copied on every call, whether or not a controller matched.
            ViewModel.SelectedControllerGroup= App.ApplicationService.SelectedControllerGroup;
        }

        /// <summary>
        /// Leaving through the back button drops the page's registrations straight away, without
        /// waiting for finalization. The static map entry for this type is left in place.
        /// </summary>
        public override void OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            UnSubscribe(this);
        }

        /// <summary>
        /// Hides only the spinner. The pending flag and the content sections are left unchanged,
        /// and the completion handler ignores results while the spinner is hidden.
        /// </summary>
        public void HideActivityIndicator()
        {
            _activityStackLayout.IsVisible = false;
        }

        /// <summary>
        /// Shows the modules section only when controllers are registered, then leaves the loading
        /// state. The other content sections stay as they were.
        /// </summary>
        protected void ShowNoDevicesOrSensorsLayout()
        {
            ModulesStackLayout.IsVisible = App.ApplicationService.Controllers != null && App.ApplicationService.Controllers.Any();

            HideActivityIndicator();

            ModulesStackLayout.ForceLayout();
        }

        /// <summary>
        /// Each handler captures dashboardPage, and most post their work to the main thread because
        /// messages can be published from background threads. Type-specific refresh messages are
        /// registered only for the matching subclass, so a sensors page never reacts to the devices
        /// view model's completions.
        /// </summary>
        private static void Subscribe(DashboardPage dashboardPage)
        {

            // Keyed by the runtime subclass type, not by DashboardPage, so each kind of dashboard
            // keeps its own registered instance.
            Type pageType = dashboardPage.GetType();
            if (currentDashboardPages.ContainsKey(pageType) && currentDashboardPages[pageType] != dashboardPage)
            {
                UnSubscribe(currentDashboardPages[pageType]);
            }
            currentDashboardPages[pageType] = dashboardPage;

            // A container switch reported by the controller list, the organisation dashboard or
            // the JavaScript bridge puts the page into loading on "Changing" and re-syncs the
            // selection on "Changed".
            MessagingCenter.Subscribe<ControllersViewModel>(dashboardPage, "CurrentContainerChanging",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.setPageToLoading);
                }, null);

            MessagingCenter.Subscribe<ControllersViewModel>(dashboardPage, "CurrentContainerChanged",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.updatedSelectedController);
                }, null);

            MessagingCenter.Subscribe<OrgDashboardViewModel>(dashboardPage, "CurrentContainerChanging",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.setPageToLoading);
                }, null);

            MessagingCenter.Subscribe<OrgDashboardViewModel>(dashboardPage, "CurrentContainerChanged",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.updatedSelectedController);
                }, null);

            MessagingCenter.Subscribe<JavascriptApi>(dashboardPage, "CurrentContainerChanging",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.setPageToLoading);
                }, null);

            MessagingCenter.Subscribe<JavascriptApi>(dashboardPage, "CurrentContainerChanged",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.updatedSelectedController);
                }, null);

            // Controller changes from registration or the modules service re-sync which controller
            // the view model points at.
            MessagingCenter.Subscribe<RegisterControllerViewModel>(dashboardPage, "CurrentControllerChanged",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.updatedSelectedController);
                }, null);

            MessagingCenter.Subscribe<IModulesService>(dashboardPage, "CurrentControllerChanged",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.updatedSelectedController);
                }, null);

            // "Updated" messages from the services and from the module, sensor, device,
            // motor-control and task detail screens all re-run the full selection check and then
            // refresh.
            MessagingCenter.Subscribe<IModulesService>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<ApplicationService>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<RegisterModulesViewModel>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<ModuleViewModel>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<ModuleDetailsViewModel>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<MotorControlDetailsViewModel>(dashboardPage, "MotorControlsUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<SensorDetailsViewModel>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<DeviceDetailsViewModel>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            MessagingCenter.Subscribe<ManualTaskDetailsViewModel>(dashboardPage, "CurrentControllerUpdated",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.RefreshSelectedController);
                }, null);

            // Completing a registration re-syncs the selection, so a newly selected controller can
            // take over.
            MessagingCenter.Subscribe<RegisterControllerViewModel>(dashboardPage, "DeviceRegistrationSucceeded",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.updatedSelectedController);
                }, null);

            // Profile and preference changes reload the selected container directly, skipping the
            // selection check.
            MessagingCenter.Subscribe<ControllerProfileViewModel>(dashboardPage, "RefreshCurrentController",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.onRefreshCurrentController);
                }, null);

            MessagingCenter.Subscribe<PreferencesViewModel>(dashboardPage, "RefreshCurrentController",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.onRefreshCurrentController);
                }, null);

            // The base view model's start message is registered for every dashboard type.
            MessagingCenter.Subscribe<DashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted",
                sender =>
                {
                    Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateStarted);
                }, null);

            if (dashboardPage.IsSensorDashboard)
            {
                MessagingCenter.Subscribe<SensorsDashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted",
                    sender =>
                    {
                        Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateStarted);
                    }, null);

                MessagingCenter.Subscribe<SensorsDashboardViewModel, IEnumerable<string>>(dashboardPage,
                    "EnvironmentRefreshCompleted",
                    (m, s) =>
                    {
                        // The snapshot array is built on the publishing thread when the message
                        // arrives. The handler then does its own main-thread dispatch.
                        dashboardPage.onEnvironmentRefreshCompleted(s.ToArray(), "sensors");
                    }, null);

                MessagingCenter.Subscribe<SensorsDashboardViewModel, Exception>(dashboardPage,
                    "EnvironmentRefreshFailed",
                    (sender, ex) =>
                    {
                        Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateFailed);
                    }, null);
            }

            if (dashboardPage.IsDevicesDashboard)
            {
                MessagingCenter.Subscribe<DevicesDashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted",
                    sender =>
                    {
                        Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateStarted);
                    }, null);

                MessagingCenter.Subscribe<DevicesDashboardViewModel, IEnumerable<string>>(dashboardPage,
                    "EnvironmentRefreshCompleted",
                    (m, s) => { dashboardPage.onEnvironmentRefreshCompleted(s.ToArray(), "devices"); }, null);

                MessagingCenter.Subscribe<DevicesDashboardViewModel, Exception>(dashboardPage,
                    "EnvironmentRefreshFailed",
                    (sender, ex) =>
                    {
                        Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateFailed);
                    }, null);
            }

            if (dashboardPage.IsTasksDashboard)
            {
                MessagingCenter.Subscribe<TasksDashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted",
                    sender =>
                    {
                        Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateStarted);
                    }, null);

                MessagingCenter.Subscribe<TasksDashboardViewModel, IEnumerable<string>>(dashboardPage,
                    "EnvironmentRefreshCompleted",
                    (m, s) => { dashboardPage.onEnvironmentRefreshCompleted(s.ToArray(), "tasks"); }, null);

                MessagingCenter.Subscribe<TasksDashboardViewModel, Exception>(dashboardPage, "EnvironmentRefreshFailed",
                    (sender, ex) =>
                    {
                        Device.BeginInvokeOnMainThread(dashboardPage.onSensorReadingsUpdateFailed);
                    }, null);
            }
        }

        /// <summary>
        /// Removes every sender and message combination that Subscribe can add, including all three
        /// type-specific groups, whichever ones this instance actually registered. It leaves the
        /// static instance map untouched.
        /// </summary>
        private static void UnSubscribe(DashboardPage dashboardPage)
        {
            MessagingCenter.Unsubscribe<ControllersViewModel>(dashboardPage, "CurrentContainerChanging");
            
            MessagingCenter.Unsubscribe<ControllersViewModel>(dashboardPage, "CurrentContainerChanged");
            
            MessagingCenter.Unsubscribe<OrgDashboardViewModel>(dashboardPage, "CurrentContainerChanging");
            
            MessagingCenter.Unsubscribe<OrgDashboardViewModel>(dashboardPage, "CurrentContainerChanged");

            MessagingCenter.Unsubscribe<JavascriptApi>(dashboardPage, "CurrentContainerChanging");

            MessagingCenter.Unsubscribe<JavascriptApi>(dashboardPage, "CurrentContainerChanged");

            MessagingCenter.Unsubscribe<RegisterControllerViewModel>(dashboardPage, "CurrentControllerChanged");

            MessagingCenter.Unsubscribe<IModulesService>(dashboardPage, "CurrentControllerChanged");
            
            MessagingCenter.Unsubscribe<IModulesService>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<ApplicationService>(dashboardPage, "CurrentControllerUpdated");
        
            MessagingCenter.Unsubscribe<RegisterModulesViewModel>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<ModuleViewModel>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<ModuleDetailsViewModel>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<MotorControlDetailsViewModel>(dashboardPage, "MotorControlsUpdated");

            MessagingCenter.Unsubscribe<SensorDetailsViewModel>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<DeviceDetailsViewModel>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<ManualTaskDetailsViewModel>(dashboardPage, "CurrentControllerUpdated");

            MessagingCenter.Unsubscribe<RegisterControllerViewModel>(dashboardPage, "DeviceRegistrationSucceeded");

            MessagingCenter.Unsubscribe<ControllerProfileViewModel>(dashboardPage, "RefreshCurrentController");

            MessagingCenter.Unsubscribe<PreferencesViewModel>(dashboardPage, "RefreshCurrentController");

            MessagingCenter.Unsubscribe<DashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted");
            
            MessagingCenter.Unsubscribe<DevicesDashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted");

            MessagingCenter.Unsubscribe<TasksDashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted");

            MessagingCenter.Unsubscribe<SensorsDashboardViewModel>(dashboardPage, "EnvironmentRefreshStarted");

            MessagingCenter.Unsubscribe<DevicesDashboardViewModel, Exception>(dashboardPage, "EnvironmentRefreshFailed");

            MessagingCenter.Unsubscribe<TasksDashboardViewModel, Exception>(dashboardPage, "EnvironmentRefreshFailed");

            MessagingCenter.Unsubscribe<SensorsDashboardViewModel, Exception>(dashboardPage, "EnvironmentRefreshFailed");

            MessagingCenter.Unsubscribe<DevicesDashboardViewModel, IEnumerable<string>>(dashboardPage, "EnvironmentRefreshCompleted");

            MessagingCenter.Unsubscribe<SensorsDashboardViewModel, IEnumerable<string>>(dashboardPage, "EnvironmentRefreshCompleted");

            MessagingCenter.Unsubscribe<TasksDashboardViewModel, IEnumerable<string>>(dashboardPage, "EnvironmentRefreshCompleted");
        }
    }
}
