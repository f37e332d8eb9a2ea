/*
 * Hosts a web portal view showing the room-setup settings page for one controller and product
 * type, and pops itself off the navigation stack when the portal's close button is clicked after a
 * load failure. The constructor and OnAppearing both push the current token, units of measure,
 * organization id and relative page into the view. Token changes are followed only while the page
 * is visible: the handler is attached on appear and removed on disappear. OnParentSet keeps the
 * last parent so that the web view is disposed only when a page that had been attached is
 * detached.
 */
namespace Elnorex.Mobile.Areas.Settings.Views
{
    using System;

    using Elnorex.Mobile.Areas.Settings.Services;
    using Elnorex.Mobile.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Page that views equipment.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishHardwareView : ContentPage
    {
        #region Fields

        Guid controllerId;
        Elnorex.Models.Operational.ProductType productType;
        private Element _parent;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FinishHardwareView"/> class.
        /// </summary>
        public FinishHardwareView(Guid controllerId, Elnorex.Models.Operational.ProductType productType)
        {
            InitializeComponent();
            this.controllerId = controllerId;
            this.productType = productType;

            // The close button appears only on failure; its handler below pops this page, giving
            // the user a way back from a portal that did not load.
            this.webPortalView.ShowCloseButtonOnFailure = true;
            this.webPortalView.CloseButtonClicked += webPortalView_CloseButtonClicked;

            this.webPortalView.SetCloudApi(App.CloudApiClient);
            this.webPortalView.RootUrl = "https://portal.example";

            UpdateToken();
            UpdateRelativePage();
        }
        #endregion

        #region OnAppearing
        /// <summary>
        /// Called when the page is appearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The static service's event holds a delegate to this page until OnDisappearing
            // removes it; calling UpdateToken right after picks up any token change that happened
            // while the page was hidden.
            App.SignalRService.TokenChanged += tokenChanged;
            UpdateToken();
            UpdateRelativePage();
        }

        /// <summary>
        /// Called when the page is disappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.SignalRService.TokenChanged -= tokenChanged;
        }

        private void tokenChanged(object sender, EventArgs e)
        {
            UpdateToken();
        }
        #endregion

        #region View Model

        private void UpdateToken()
        {
            // The token is assigned only when it differs, so an unchanged token is not set again
            // on every appearance.
            if (this.webPortalView.Token != App.SignalRService.Token)
                this.webPortalView.Token = App.SignalRService.Token;
        }

        private void UpdateRelativePage()
        {
            var applicationService = App.ApplicationService;
            var tempUOM = applicationService.TemperatureUnitOfMeasure;
            var vpdUOM = applicationService.VpdUnitOfMeasure;
            var tdsUOM = applicationService.TdsUnitOfMeasure;
            var lightLevelUOM = applicationService.LightLevelUnitOfMeasure;
            var organizationId = AddHardwareView.GetOrganizationId(this.controllerId);
            webPortalView.UpdateUOM(tempUOM, vpdUOM, tdsUOM, lightLevelUOM);

            if (webPortalView.OrganizationId != organizationId)
                this.webPortalView.OrganizationId = organizationId;

            // The enum is cast to int, so a product type whose value is 2 ends the query with
            // productType=2. UrlCheck and RelativePage are both assigned only when the path
            // differs, UrlCheck first.
            var relativePage = $"settings/room-setup/{this.controllerId.ToString()}?mobileapp=true&containerId={AddHardwareView.GetContainerGuid(applicationService)}&productType={(int)productType}";
            if (this.webPortalView.RelativePage != relativePage)
            {
                this.webPortalView.UrlCheck = "room-setup";
                this.webPortalView.RelativePage = relativePage;
            }
        }
        #endregion

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Disposal needs a previously recorded parent, so a null Parent that arrives before
            // any parent was set does not dispose the web view.
            if (Parent != null)
            {
                _parent = Parent;
            }
            else if (Parent == null && _parent != null)
            {
                this.webPortalView.Dispose();
            }
        }

        private async void webPortalView_CloseButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
