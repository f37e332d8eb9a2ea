/*
 * Hosts a web portal view in a dashboard tab and keeps its token, organization, relative page and
 * units of measure in step with the shared state in App.ApplicationService and App.SignalRService.
 * The constructor configures the embedded webPortalView, pushes the current token and page, and
 * registers the instance for MessagingCenter messages. Each message handler runs on the main
 * thread and calls back into UpdateRelativePage, either directly or after marking the view busy. A
 * static map keyed by the relative page template keeps one subscribed instance per template, so a
 * newer instance with the same template unsubscribes the older one. Token changes are followed
 * only while the page is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPortal_RoomView : CustomTabView
    {
        /// <summary>
        /// Maps each relative page template to the instance last subscribed for it, so Subscribe
        /// can unsubscribe an earlier instance that used the same template. Being static, it is
        /// shared by every instance and keeps a reference to the last instance registered per
        /// template.
        /// </summary>
        private static Dictionary<string, WebPortal_RoomView> currentPages = new Dictionary<string, WebPortal_RoomView>();
        private Page _page;

        /// <summary>
        /// Template for the portal page. Any "{controller_id}" in it is replaced with the selected
        /// controller's Guid in UpdateRelativePage, and the raw template is also the key into
        /// currentPages.
        /// </summary>
        private string _relativePage;

        private readonly ICloudApiClient _cloudApi;

        public WebPortal_RoomView(Page page, string relativePage, ICloudApiClient cloudApi)
        {            
            _page = page;
            _relativePage = relativePage;
            _cloudApi = cloudApi;
            // Creates webPortalView from the XAML, so this call must come before any line that
            // uses that field.
            InitializeComponent();

            webPortalView.SetCloudApi(cloudApi);
            webPortalView.RootUrl = "https://portal2.webportal.example";
            // The token and page are pushed once here, and again on each OnAppearing.
            UpdateToken();
            UpdateRelativePage();

            this.Style = Styles.ContentPageStyle;

            // Settings button that pushes SettingsMenuPage onto this page's navigation stack.
            ToolbarItems.Add(new ToolbarItem()
            {
                IconImageSource = "settings.png",
                Command = new AsyncCommand(async () =>
                {
                    await Navigation.PushAsync(new Areas.Settings.Views.SettingsMenuPage());
                })
            });

            NavigationPage.SetBackButtonTitle(this, "Home");
            // Registers for messages only after the view holds its first token and page. This also
            // replaces any earlier instance keyed by the same template.
            Subscribe(this);
        }

        /// <summary>
        /// Removes this instance's MessagingCenter subscriptions when the object is collected.
        /// OnBackButtonPressed does the same thing earlier.
        /// </summary>
        ~WebPortal_RoomView()
        {
            UnSubscribe(this);
        }

        /// <summary>
        /// Token changes are followed only between OnAppearing and OnDisappearing, so the token is
        /// read again here to pick up any change made while the page was hidden. The organization,
        /// page and units are recomputed as well.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            App.SignalRService.TokenChanged += tokenChanged;
            UpdateToken();
            UpdateRelativePage();
        }
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the += in OnAppearing. Without this, the handler would be attached again
            // on every appearance and would run once per attachment for each token change.
            App.SignalRService.TokenChanged -= tokenChanged;
        }

        private void tokenChanged(object sender, EventArgs e)
        {
            UpdateToken();
        }

        /// <summary>
        /// Copies the SignalR service's token into the portal view, but only when it differs, so a
        /// repeated call with the same token assigns nothing.
        /// </summary>
        private void UpdateToken()
        {
            if (webPortalView.Token != App.SignalRService.Token)
            {
                webPortalView.Token = App.SignalRService.Token;
            }
        }

        /// <summary>
        /// Builds the portal state from App.ApplicationService and pushes it to webPortalView: the
        /// organization, the relative page with the controller id filled in, and four units of
        /// measure.
        /// </summary>
        private void UpdateRelativePage()
        {
            var @this = App.ApplicationService;
            string organization = @this.SelectedOrganizationId?.ToString();
            Guid? selectedControllerGuid = @this?.SelectedController?.Guid;
            // While IsSelectedControllerChanging is set, TempLoadingControllerId is used instead
            // of SelectedController, so the page and organization follow the controller being
            // loaded.
            if (@this.IsSelectedControllerChanging)
            {
                selectedControllerGuid = @this.TempLoadingControllerId;
            }

            string deviceId = selectedControllerGuid?.ToString();

            string relativePage = "";
            // With no controller id, the page becomes the empty string rather than the template,
            // so the placeholder never reaches the view unfilled.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                relativePage = "";
            }
            else
            {
                // For example, the template "devices/{controller_id}/room" with controller Guid G
                // becomes "devices/G/room". Every occurrence of the placeholder is replaced.
                relativePage = _relativePage.Replace("{controller_id}", deviceId);
            }

            /// Change the organization to the controller's, if it has one
            var controllerResponse = string.IsNullOrWhiteSpace(deviceId) ? null :
                @this.Controllers.FirstOrDefault(c => c.Id == selectedControllerGuid);

            // The lookup matches the same Guid used for the page, so during a switch it finds the
            // controller being loaded if that controller is already in Controllers. A controller
            // whose OrganizationId is Guid.Empty keeps the organization taken from
            // SelectedOrganizationId.
            if (controllerResponse != null && controllerResponse.OrganizationId != Guid.Empty)
            {
                organization = controllerResponse.OrganizationId.ToString();
            }

            UnitOfMeasure temperatureUnitOfMeasure = @this.TemperatureUnitOfMeasure;
            UnitOfMeasure vpdUnitOfMeasure = @this.VpdUnitOfMeasure;
            UnitOfMeasure tdsUnitOfMeasure = @this.TdsUnitOfMeasure;
            UnitOfMeasure lightLevelUnitOfMeasure = @this.LightLevelUnitOfMeasure;

            // Units are pushed on every call, whereas the organization and the page are assigned
            // only when they differ.
            webPortalView.UpdateUOM(temperatureUnitOfMeasure, vpdUnitOfMeasure, tdsUnitOfMeasure, lightLevelUnitOfMeasure);

            // The organization is assigned before the relative page. Each is compared first, so an
            // unchanged value is not assigned again.
            if (webPortalView.OrganizationId != organization)
            {
                webPortalView.OrganizationId = organization;
            }
            if (webPortalView.RelativePage != relativePage)
            {
                webPortalView.RelativePage = relativePage;
            }
        }

        /// <summary>
        /// Stops message-driven refreshes of this instance when the user goes back. currentPages
        /// keeps referring to it until another instance with the same template takes its place.
        /// </summary>
        public override void OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            UnSubscribe(this);
        }

        /// <summary>
        /// Target of most of the message handlers, always posted to the main thread.
        /// </summary>
        protected void RefreshSelectedController()
        {
            UpdateRelativePage();
        }

        /// <summary>
        /// Target of the container-changing messages. It marks the portal busy and then recomputes
        /// the page, which during a switch uses TempLoadingControllerId.
        /// </summary>
        protected void SetPageToLoading()
        {
            webPortalView.IsBusy = true;
            UpdateRelativePage();
        }

        /// <summary>
        /// Makes portalView the subscribed instance for its template, then subscribes it to each
        /// message. Every handler posts its work through Device.BeginInvokeOnMainThread, so the
        /// view is updated on the main thread whichever thread sent the message.
        /// </summary>
        private static void Subscribe(WebPortal_RoomView portalView)
        {
            var path = portalView._relativePage;
            // An earlier, different instance with the same template loses its subscriptions. If
            // the same instance is passed again, the map entry is simply reassigned.
            if (currentPages.ContainsKey(path) && currentPages[path] != portalView)
            {
                UnSubscribe(currentPages[path]);
            }

            currentPages[path] = portalView;
            
            // Container messages come in pairs from three sender types: "changing" puts the view
            // into loading, and "changed" refreshes it.
            MessagingCenter.Subscribe<ControllersViewModel>(portalView, "CurrentContainerChanging", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.SetPageToLoading);
            });

            MessagingCenter.Subscribe<ControllersViewModel>(portalView, "CurrentContainerChanged", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });

            MessagingCenter.Subscribe<OrgDashboardViewModel>(portalView, "CurrentContainerChanging", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.SetPageToLoading);
            });
            MessagingCenter.Subscribe<OrgDashboardViewModel>(portalView, "CurrentContainerChanged", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });

            MessagingCenter.Subscribe<JavascriptApi>(portalView, "CurrentContainerChanging", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.SetPageToLoading);
            });

            MessagingCenter.Subscribe<JavascriptApi>(portalView, "CurrentContainerChanged", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            // Messages about the current controller being changed, updated or registered all lead
            // to the same refresh.
            MessagingCenter.Subscribe<RegisterControllerViewModel>(portalView, "CurrentControllerChanged", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<IModulesService>(portalView, "CurrentControllerChanged", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<IModulesService>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<ApplicationService>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<RegisterModulesViewModel>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<ModuleViewModel>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<ModuleDetailsViewModel>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            // Motor control changes use their own message name but trigger the same refresh.
            MessagingCenter.Subscribe<MotorControlDetailsViewModel>(portalView, "MotorControlsUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<SensorDetailsViewModel>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<DeviceDetailsViewModel>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<ManualTaskDetailsViewModel>(portalView, "CurrentControllerUpdated", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<RegisterControllerViewModel>(portalView, "DeviceRegistrationSucceeded", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            // Profile and preferences refresh requests also recompute everything. Because
            // UpdateRelativePage pushes the units on each call, unit changes reach the portal
            // through this path.
            MessagingCenter.Subscribe<ControllerProfileViewModel>(portalView, "RefreshCurrentController", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
            MessagingCenter.Subscribe<PreferencesViewModel>(portalView, "RefreshCurrentController", (sender) =>
            {
                Device.BeginInvokeOnMainThread(portalView.RefreshSelectedController);
            });
        }

        /// <summary>
        /// Removes the subscriptions this instance holds, each matched by sender type and message
        /// name. It leaves currentPages unchanged.
        /// </summary>
        private static void UnSubscribe(WebPortal_RoomView portalView)
        {
            MessagingCenter.Unsubscribe<ControllersViewModel>(portalView, "CurrentContainerChanging");
            MessagingCenter.Unsubscribe<ControllersViewModel>(portalView, "CurrentContainerChanged");

            MessagingCenter.Unsubscribe<OrgDashboardViewModel>(portalView, "CurrentContainerChanging");
            MessagingCenter.Unsubscribe<OrgDashboardViewModel>(portalView, "CurrentContainerChanged");

            MessagingCenter.Unsubscribe<JavascriptApi>(portalView, "CurrentContainerChanging");
            MessagingCenter.Unsubscribe<JavascriptApi>(portalView, "CurrentContainerChanged");

            MessagingCenter.Unsubscribe<RegisterControllerViewModel>(portalView, "CurrentControllerChanged");
            MessagingCenter.Unsubscribe<IModulesService>(portalView, "CurrentControllerChanged");
            MessagingCenter.Unsubscribe<IModulesService>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<ApplicationService>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<RegisterModulesViewModel>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<ModuleViewModel>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<ModuleDetailsViewModel>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<MotorControlDetailsViewModel>(portalView, "MotorControlsUpdated");
            MessagingCenter.Unsubscribe<SensorDetailsViewModel>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<DeviceDetailsViewModel>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<ManualTaskDetailsViewModel>(portalView, "CurrentControllerUpdated");
            MessagingCenter.Unsubscribe<RegisterControllerViewModel>(portalView, "DeviceRegistrationSucceeded");

            MessagingCenter.Unsubscribe<ControllerProfileViewModel>(portalView, "RefreshCurrentController");
            MessagingCenter.Unsubscribe<PreferencesViewModel>(portalView, "RefreshCurrentController");
            MessagingCenter.Unsubscribe<Areas.Dashboard.ViewModels.DevicesDashboardViewModel>(portalView, "EnvironmentRefreshCompleted");
            MessagingCenter.Unsubscribe<Areas.Dashboard.ViewModels.SensorsDashboardViewModel>(portalView, "EnvironmentRefreshCompleted");
            MessagingCenter.Unsubscribe<Areas.Dashboard.ViewModels.TasksDashboardViewModel>(portalView, "EnvironmentRefreshCompleted");
        }
    }
}
