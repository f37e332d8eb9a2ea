/*
 * The web portal's wizard for adding hardware to the selected controller or room. The wizard calls
 * the app through the JavaScript bridge (JavascriptApi) to set up a device over Wi-Fi, BluFi or
 * Ethernet, to configure modules, or to close itself. The portal is shown for the organisation of
 * the controller and in the user's units, signed in with the SignalR token.
 */
using System;
using System.Linq;
using Elnorex.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddHardwareView : ContentPage
    {
        private readonly string _page;
        private readonly string _urlCheck;
        private Element _parent;

        public AddHardwareView() : this("settings/add-hardware", "add-hardware")
        {
        }

        protected AddHardwareView(string page, string urlCheck)
        {
            InitializeComponent();
            _page = page;
            _urlCheck = urlCheck;

            webPortalView.ShowCloseButtonOnFailure = true;
            webPortalView.CloseButtonClicked += async (sender, e) => await Navigation.PopAsync();

            webPortalView.SetCloudApi(App.CloudApiClient);
            webPortalView.RootUrl = "https://portal.example";

            updateToken();
            updateRelativePage();
        }

        /// <summary>
        /// The organisation of the controller (as the portal's organizationId), else the one the
        /// user works in.
        /// </summary>
        public static string GetOrganizationId(Guid controllerId)
        {
            var applicationService = App.ApplicationService;
            var organizationId = applicationService.Controllers?.FirstOrDefault(c => c.Id == controllerId)?.OrganizationId;

            return organizationId != null && organizationId != Guid.Empty
                ? organizationId.ToString()
                : applicationService.CalculatedOrganizationId?.ToString();
        }

        /// <summary>
        /// The controller or room the hardware is added to: the selected one, or the one being
        /// loaded while the selection changes.
        /// </summary>
        public static Guid? GetContainerGuid(IApplicationService applicationService)
        {
            return applicationService.IsSelectedControllerChanging
                ? applicationService.TempLoadingControllerId
                : applicationService.SelectedController?.Guid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.SignalRService.TokenChanged += tokenChanged;
            updateToken();
            updateRelativePage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.SignalRService.TokenChanged -= tokenChanged;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
                _parent = Parent;
            else if (_parent != null)
                webPortalView.Dispose();
        }

        private void tokenChanged(object sender, EventArgs e)
        {
            updateToken();
        }

        private void updateToken()
        {
            if (webPortalView.Token != App.SignalRService.Token)
                webPortalView.Token = App.SignalRService.Token;
        }

        private void updateRelativePage()
        {
            var applicationService = App.ApplicationService;
            var containerGuid = GetContainerGuid(applicationService);
            var organizationId = containerGuid == null ? applicationService.CalculatedOrganizationId?.ToString() : GetOrganizationId(containerGuid.Value);

            webPortalView.UpdateUOM(applicationService.TemperatureUnitOfMeasure, applicationService.VpdUnitOfMeasure,
                applicationService.TdsUnitOfMeasure, applicationService.LightLevelUnitOfMeasure);

            if (webPortalView.OrganizationId != organizationId)
                webPortalView.OrganizationId = organizationId;

            var relativePage = $"{_page}?mobileapp=true&containerId={containerGuid}";
            if (webPortalView.RelativePage != relativePage)
            {
                webPortalView.UrlCheck = _urlCheck;
                webPortalView.RelativePage = relativePage;
            }
        }
    }
}
