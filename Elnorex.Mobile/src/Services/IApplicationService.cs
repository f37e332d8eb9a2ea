using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.ControllerList.Models;
using Elnorex.Mobile.Views;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Services
{
    public interface IApplicationService
    {
        App App { set; }
        Page MainPage { get; set; }
        Task<string> GetApiAccessToken();
        Task<bool> SetApiAccessToken(string token);
        string EmailAddress { get; set; }

        bool OldTermsOfServiceAccepted { get; }
        bool TermsOfServiceAccepted { get; set; }
        bool ViewDemoIsDisabled { get; set; }

        bool IsSelectedControllerChanging { get; set; }
        bool NeedToCheckSubscription { get; set; }

        Guid? TempLoadingControllerId { get; set; }
        Container SelectedController { get; set; }
        Guid? SelectedControllerId { get; }
        string SelectedControllerGroup { get; set; }
        /// <summary>
        /// Returns true if the user is not the owner of the selected Controller.
        /// </summary>
        bool SelectedControllerIsReadOnly { get; }
        /// <summary>
        /// True if the selected Controller has an active subscription that is not "trial", "BETA Kit", 
        /// or "Integrator".
        /// </summary>
        bool SelectedControllerHasPaidSubscription { get; }

        bool HasCameras { get; set; }

        UnitOfMeasure TemperatureUnitOfMeasure { get; set; }
        UnitOfMeasure TdsUnitOfMeasure { get; set; }
        UnitOfMeasure VpdUnitOfMeasure { get; set; }
        UnitOfMeasure LightLevelUnitOfMeasure { get; set; }
        SensorTypeFilter OrgDashboardFilter { get; set; }
        OrgDashboardGroupBy OrgDashboardGroupBy { get; set; }

        ObservableCollection<ControllerResponse> Controllers { get; set; }
        ICollection<Country> Countries { get; }

        bool UseGaugesDashboard { get; set; }
        bool EnableLegacyUI { get; set; }
        bool ShownRotateScreenPopup { get; set; }
        bool ShownLegacyPopup { get; set; }
        /// <summary>
        /// If the current user is not the owner of the container, then they might "request" that the
        /// container owner enable them to have all access to the controller. The details of the access
        /// requests & the status of the requests (e.g. pending, rejected, approved) are stored on the
        /// <see cref="Container"/> model's <see cref="Container.AccessRequests"/> property.<br />
        /// When an access request is approved, this property will be set to true to prevent the user
        /// from making further requests.
        /// </summary>
        bool LockDashboardDeviceControls { get; set; }
        
        IEnumerable<string> DashboardCameras { get; }
        
        RuleGroupResponse SelectedRuleGroup { get; set; }
        
        bool LightingControllerIsSelected { get; }

        bool IsDomainAdmin { get; set; }
        bool AllowManualTaskTrigger { get; set; }

        OrganizationItem[] Organizations { get; set; }

        /// <summary>
        /// If the current user is an organization customer, or an organization manager, this currently
        /// selected organization Id will indicate what organization we are currently viewing.
        /// </summary>
        Guid? SelectedOrganizationId { get; set; }

        /// <summary>
        /// If the current user is an organization customer, this indicates the organization they are associated with.
        /// </summary>
        Guid? CustomerOrganizationId { get; set; }

        /// <summary>
        /// If the current user is a super admin, this will be the organization ID they should belong to in the app.
        /// If this is null they belong to 'all organizations'. Other user types require/prevent this. Adding this
        /// property for rendering purposes. (SuperAdmin dependency required at time of implementation)
        /// </summary>
        Guid? CalculatedOrganizationId { get; }

        void AddDashboardCamera(string cameraId);

        Task Delay(int milliseconds);
        Task RefreshController();

        void RemoveDashboardCamera(string cameraId);
        void SendMessage<T>(T sender, string message) where T : class;
        void SendMessage<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Subscribe<T>(object subscriber, string message, Action<T> callback) where T : class;
        void Subscribe<T, TArgs>(object subscriber, string message, Action<T, TArgs> callback) where T : class;

        /// This will reload the auth token if the end of user subscription period has been reached.
        /// <returns>true if subscription check was ignored and page was not forwarded</returns>
        Task<bool> CheckIfRequiresSubscription(System.Collections.Generic.IEnumerable<ControllerResponse> controllers, IAlertHandler alertHandler, IPageFactory pageFactory);
    }
}
