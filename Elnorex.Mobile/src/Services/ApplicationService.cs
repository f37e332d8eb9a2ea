/*
 * The app's state shared by every page: the user's settings (kept through Xamarin.Essentials
 * Preferences, the access token in SecureStorage), the user's controllers and organisations and the
 * selection among them, the page the application shows, and the app's messages (MessagingCenter).
 * The subscription gate lives here too: a controller whose user subscription period has ended
 * (RequiresSubscriptionUpgrade) and that has no paid subscription refuses the user, who is told so
 * and logged out, so that the next login loads a new token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.ControllerList.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// Holds what every page shares and keeps most of it on the device. Settings are properties
    /// over Xamarin.Essentials Preferences, keyed by property name or by the constants below, with
    /// enums stored as ints; the access token lives in SecureStorage. The setters for the token and
    /// for the units also pass the new value to App's cloud client, sensor-reading converter and
    /// SignalR service when App has created them. The selected controller is held in memory with
    /// only its Guid saved, and is matched by id against Controllers for the read-only and
    /// subscription answers. Messages go straight to MessagingCenter.
    /// </summary>
    public class ApplicationService : IApplicationService
    {
        private const string AccessTokenKey = "AccessToken";
        private const string SelectedControllerIdKey = "SelectedControllerId";
        private const string SelectedOrganizationIdKey = "SelectedOrganizationId";
        private const string DashboardCamerasKey = "DashboardCameras";

        /// <summary>
        /// Set through the write-only App property; the application accessor falls back to
        /// Application.Current while it is null.
        /// </summary>
        private App _app;
        /// <summary>
        /// Kept only in memory; the SelectedController setter writes its Guid to Preferences so
        /// SelectedControllerId survives a restart.
        /// </summary>
        private Container _selectedController;
        /// <summary>
        /// Filled on the first read of Countries and reused afterwards.
        /// </summary>
        private ICollection<Country> _countries;

        public App App { set => _app = value; }

        public Page MainPage
        {
            // The getter yields null when there is no application; the setter expects one to
            // exist.
            get => application?.MainPage;
            set => application.MainPage = value;
        }

        public async Task<string> GetApiAccessToken()
        {
            // Read from SecureStorage on every call; this class does not cache the token.
            return await SecureStorage.GetAsync(AccessTokenKey);
        }

        /// <summary>
        /// Keeps the token (null forgets it) and hands it to the cloud client and the SignalR
        /// connection, which then reconnects with it.
        /// </summary>
        public async Task<bool> SetApiAccessToken(string token)
        {
            // A null or empty token removes the stored entry instead of storing an empty value, so
            // GetApiAccessToken then yields null.
            if (string.IsNullOrEmpty(token))
                SecureStorage.Remove(AccessTokenKey);
            else
                await SecureStorage.SetAsync(AccessTokenKey, token);

            // Each consumer is updated only if App has already created it; the same token, null
            // included, reaches both.
            if (App.CloudApiClient != null)
                App.CloudApiClient.AccessToken = token;
            if (App.SignalRService != null)
                App.SignalRService.Token = token;

            // True whenever the method finishes.
            return true;
        }

        /// <summary>
        /// Preference keys come from nameof, so renaming one of these properties changes its key
        /// and the value saved under the old name is no longer read.
        /// </summary>
        public string EmailAddress
        {
            get => Preferences.Get(nameof(EmailAddress), (string)null);
            set => Preferences.Set(nameof(EmailAddress), value);
        }

        /// <summary>
        /// Whether the terms were accepted under the key of the app's first terms.
        /// </summary>
        public bool OldTermsOfServiceAccepted => Preferences.Get("TermsAccepted", false);

        public bool TermsOfServiceAccepted
        {
            get => Preferences.Get(nameof(TermsOfServiceAccepted), false);
            set => Preferences.Set(nameof(TermsOfServiceAccepted), value);
        }

        public bool ViewDemoIsDisabled
        {
            get => Preferences.Get(nameof(ViewDemoIsDisabled), false);
            set => Preferences.Set(nameof(ViewDemoIsDisabled), value);
        }

        /// <summary>
        /// This flag and the two below are in memory only and start as false and null on each
        /// launch.
        /// </summary>
        public bool IsSelectedControllerChanging { get; set; }

        public bool NeedToCheckSubscription { get; set; }

        public Guid? TempLoadingControllerId { get; set; }

        public Container SelectedController
        {
            get => _selectedController;
            set
            {
                _selectedController = value;
                // A null controller stores a null id, which getGuid reads back as no id.
                Preferences.Set(SelectedControllerIdKey, value?.Guid.ToString());
            }
        }

        /// <summary>
        /// The selected controller's id; before a controller is loaded, the one selected last time.
        /// </summary>
        public Guid? SelectedControllerId => _selectedController?.Guid ?? getGuid(SelectedControllerIdKey);

        public string SelectedControllerGroup
        {
            get => Preferences.Get(nameof(SelectedControllerGroup), (string)null);
            set => Preferences.Set(nameof(SelectedControllerGroup), value);
        }

        /// <summary>
        /// True when the controller is shared, or when its entry in Controllers (its Guid matched
        /// against Id) is read-only; false when nothing is selected.
        /// </summary>
        public bool SelectedControllerIsReadOnly => _selectedController?.IsSharedController == true
                                                    || selectedControllerResponse?.IsReadOnly == true;

        /// <summary>
        /// False when nothing is selected or the controller has no entry in Controllers.
        /// </summary>
        public bool SelectedControllerHasPaidSubscription => selectedControllerResponse?.HasPaidSubscription == true;

        public bool HasCameras { get; set; }

        public UnitOfMeasure TemperatureUnitOfMeasure
        {
            // The stored int is cast back to the enum, Fahrenheit until a unit is chosen. The
            // setter saves first, then passes the unit to the converter and the SignalR service,
            // each only if App has created it. The TDS, VPD and light-level units below follow the
            // same pattern with their own defaults.
            get => (UnitOfMeasure)Preferences.Get(nameof(TemperatureUnitOfMeasure), (int)UnitOfMeasure.Fahrenheit);
            set
            {
                Preferences.Set(nameof(TemperatureUnitOfMeasure), (int)value);
                if (App.SensorReadingConverter != null)
                    App.SensorReadingConverter.TemperatureUnitOfMeasure = value;
                if (App.SignalRService != null)
                    App.SignalRService.TempUnitOfMeasure = value;
            }
        }

        public UnitOfMeasure TdsUnitOfMeasure
        {
            get => (UnitOfMeasure)Preferences.Get(nameof(TdsUnitOfMeasure), (int)UnitOfMeasure.Ppm);
            set
            {
                Preferences.Set(nameof(TdsUnitOfMeasure), (int)value);
                if (App.SensorReadingConverter != null)
                    App.SensorReadingConverter.TdsUnitOfMeasure = value;
                if (App.SignalRService != null)
                    App.SignalRService.TdsUnitOfMeasure = value;
            }
        }

        public UnitOfMeasure VpdUnitOfMeasure
        {
            get => (UnitOfMeasure)Preferences.Get(nameof(VpdUnitOfMeasure), (int)UnitOfMeasure.Kpa);
            set
            {
                Preferences.Set(nameof(VpdUnitOfMeasure), (int)value);
                if (App.SensorReadingConverter != null)
                    App.SensorReadingConverter.VpdUnitOfMeasure = value;
                if (App.SignalRService != null)
                    App.SignalRService.VpdUnitOfMeasure = value;
            }
        }

        public UnitOfMeasure LightLevelUnitOfMeasure
        {
            get => (UnitOfMeasure)Preferences.Get(nameof(LightLevelUnitOfMeasure), (int)UnitOfMeasure.Lux);
            set
            {
                Preferences.Set(nameof(LightLevelUnitOfMeasure), (int)value);
                if (App.SensorReadingConverter != null)
                    App.SensorReadingConverter.LightLevelUnitOfMeasure = value;
                if (App.SignalRService != null)
                    App.SignalRService.LightLevelUnitOfMeasure = value;
            }
        }

        public SensorTypeFilter OrgDashboardFilter
        {
            get => (SensorTypeFilter)Preferences.Get(nameof(OrgDashboardFilter), (int)SensorTypeFilter.ShowAll);
            set => Preferences.Set(nameof(OrgDashboardFilter), (int)value);
        }

        public OrgDashboardGroupBy OrgDashboardGroupBy
        {
            get => (OrgDashboardGroupBy)Preferences.Get(nameof(OrgDashboardGroupBy), (int)OrgDashboardGroupBy.Module);
            set => Preferences.Set(nameof(OrgDashboardGroupBy), (int)value);
        }

        /// <summary>
        /// Starts as an empty collection, not null, and is the list selectedControllerResponse
        /// searches.
        /// </summary>
        public ObservableCollection<ControllerResponse> Controllers { get; set; } = new ObservableCollection<ControllerResponse>();

        /// <summary>
        /// The countries of the regions this machine knows, by name.
        /// </summary>
        public ICollection<Country> Countries => _countries ?? (_countries = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => { try { return new RegionInfo(c.Name); } catch (ArgumentException) { return null; } })
            .Where(r => r != null && r.TwoLetterISORegionName.Length == 2)
            .GroupBy(r => r.TwoLetterISORegionName)
            .Select(g => new Country(g.First().EnglishName, g.Key))
            .OrderBy(c => c.Name)
            .ToList());

        public bool UseGaugesDashboard
        {
            get => Preferences.Get(nameof(UseGaugesDashboard), false);
            set => Preferences.Set(nameof(UseGaugesDashboard), value);
        }

        public bool EnableLegacyUI
        {
            get => Preferences.Get(nameof(EnableLegacyUI), false);
            set
            {
                // Returning on an unchanged value keeps EnableLegacyUIChanged for real changes
                // only.
                if (value == EnableLegacyUI)
                    return;

                Preferences.Set(nameof(EnableLegacyUI), value);
                SendMessage(this, "EnableLegacyUIChanged");
            }
        }

        public bool ShownRotateScreenPopup
        {
            get => Preferences.Get(nameof(ShownRotateScreenPopup), false);
            set => Preferences.Set(nameof(ShownRotateScreenPopup), value);
        }

        public bool ShownLegacyPopup
        {
            get => Preferences.Get(nameof(ShownLegacyPopup), false);
            set => Preferences.Set(nameof(ShownLegacyPopup), value);
        }

        public bool LockDashboardDeviceControls
        {
            get => Preferences.Get(nameof(LockDashboardDeviceControls), false);
            set => Preferences.Set(nameof(LockDashboardDeviceControls), value);
        }

        /// <summary>
        /// Stored as one comma-joined string; empty entries are dropped, so an unset key gives no
        /// cameras and "a,b" gives a and b.
        /// </summary>
        public IEnumerable<string> DashboardCameras => Preferences.Get(DashboardCamerasKey, "")
            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        public RuleGroupResponse SelectedRuleGroup { get; set; }

        /// <summary>
        /// False with no controller or no modules; true as soon as any module's product type is a
        /// lighting controller.
        /// </summary>
        public bool LightingControllerIsSelected =>
            _selectedController?.Modules?.Any(m => m.ProductType.IsLightingController()) == true;

        public bool IsDomainAdmin { get; set; }

        public bool AllowManualTaskTrigger { get; set; }

        public OrganizationItem[] Organizations { get; set; }

        public Guid? SelectedOrganizationId
        {
            get => getGuid(SelectedOrganizationIdKey);
            set => Preferences.Set(SelectedOrganizationIdKey, value?.ToString());
        }

        public Guid? CustomerOrganizationId { get; set; }

        /// <summary>
        /// Domain admins work in the organisation they picked, any other user in the customer's own
        /// organisation.
        /// </summary>
        public Guid? CalculatedOrganizationId => IsDomainAdmin ? SelectedOrganizationId : CustomerOrganizationId;

        public void AddDashboardCamera(string cameraId)
        {
            // A camera already listed is not added again: with "a,b" stored, adding "c" stores
            // "a,b,c" and adding "a" writes nothing.
            if (DashboardCameras.Contains(cameraId))
                return;

            Preferences.Set(DashboardCamerasKey, string.Join(",", DashboardCameras.Concat(new[] { cameraId })));
        }

        public void RemoveDashboardCamera(string cameraId)
        {
            // Rewrites the list without every copy of the id; an id not listed leaves the same
            // text.
            Preferences.Set(DashboardCamerasKey, string.Join(",", DashboardCameras.Where(c => c != cameraId)));
        }

        public Task Delay(int milliseconds)
        {
            return Task.Delay(milliseconds);
        }

        /// <summary>
        /// Loads the selected controller again from the cloud and tells the pages
        /// ("CurrentControllerUpdated"); a controller selected while it loads stays selected.
        /// </summary>
        public async Task RefreshController()
        {
            // With nothing selected there is nothing to load and no message is sent.
            if (_selectedController == null)
                return;

            var controller = await App.CloudApiClient.GetContainer(true, _selectedController.Guid);
            // The selection is compared again after the await because it may have changed
            // meanwhile; the message goes out in both cases, and assigning through the property
            // also rewrites the stored id.
            if (controller.Guid == _selectedController?.Guid)
                SelectedController = controller;
            SendMessage(this, "CurrentControllerUpdated");
        }

        public void SendMessage<T>(T sender, string message) where T : class
        {
            // MessagingCenter delivers by message name and sender type, so a subscriber must name
            // the same sender type, and the same argument type for the overloads with args, to
            // receive it.
            MessagingCenter.Send(sender, message);
        }

        public void SendMessage<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            MessagingCenter.Send(sender, message, args);
        }

        public void Subscribe<T>(object subscriber, string message, Action<T> callback) where T : class
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }

        public void Subscribe<T, TArgs>(object subscriber, string message, Action<T, TArgs> callback) where T : class
        {
            MessagingCenter.Subscribe(subscriber, message, callback);
        }

        /// <summary>
        /// Refuses the user when one of the controllers' subscription period has ended and the
        /// controller has no paid subscription: the user is told that a subscription is required,
        /// the token is dropped (the next login loads a new one) and the login page is shown.
        /// Returns true when the user was refused, false when the controllers may be used.
        /// </summary>
        public async Task<bool> CheckIfRequiresSubscription(IEnumerable<ControllerResponse> controllers, IAlertHandler alertHandler, IPageFactory pageFactory)
        {
            // Comparing with true treats a null list and a list with no such controller alike:
            // both return false. A controller that needs an upgrade but has a paid subscription
            // passes.
            if (controllers?.Any(c => c.RequiresSubscriptionUpgrade && !c.HasPaidSubscription) != true)
                return false;

            // The alert is awaited first so the user has read it before the token is removed and
            // the login page replaces the current one.
            await alertHandler.DisplayAlert(ErrorMessages.ProSubscriptionRequiredTitle, ErrorMessages.ProSubscriptionRequiredDescription, DialogPrompts.DismissLabel);
            await SetApiAccessToken(null);
            MainPage = pageFactory.GetLoginPage();

            return true;
        }

        private Application application => (Application)_app ?? Application.Current;

        /// <summary>
        /// Matches the selected controller's Guid against each ControllerResponse.Id; null when
        /// nothing is selected or no entry matches.
        /// </summary>
        private ControllerResponse selectedControllerResponse =>
            _selectedController == null ? null : Controllers?.FirstOrDefault(c => c.Id == _selectedController.Guid);

        private static Guid? getGuid(string key)
        {
            // A missing key and text that is not a Guid both give null.
            return Guid.TryParse(Preferences.Get(key, (string)null), out var id) ? id : (Guid?)null;
        }
    }
}
