/*
 * The profile of the selected controller or room: its name, country and time zone, day range,
 * shutdown temperature, LED and dosing settings, units and firmware. Saving stores it and goes
 * back; after a new registration the finish-hardware wizard follows when there is one. Opened
 * because a firmware update is required, the page starts the update and, on leaving, tells the user
 * that they will be notified when it has finished.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Operational;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllerProfilePage : SaveDeletePage
    {
        private readonly ControllerProfileViewModel _viewModel;
        private readonly bool _logoutOnSave;
        private readonly bool _showNotifyMeMessageOnExit;
        private readonly Guid? _controllerId;
        private readonly ProductType? _productType;
        private bool _saved;

        /// <summary>
        /// Chains with isNewRegistration false and beginFirmwareUpdate taken from
        /// showNotifyMeMessageOnExit, and with no controller or product type, so this page never
        /// leads on to the finish-hardware wizard. The two readonly flags are set after the chained
        /// constructor has run.
        /// </summary>
        public ControllerProfilePage(bool logoutOnSave, bool showNotifyMeMessageOnExit)
            : this(false, showNotifyMeMessageOnExit, null, null)
        {
            _logoutOnSave = logoutOnSave;
            _showNotifyMeMessageOnExit = showNotifyMeMessageOnExit;
        }

        /// <summary>
        /// willProceedToFinishHardwarePages is true only when both controllerId and productType are
        /// given, which is the same test OnDisappearing uses to open the wizard.
        /// </summary>
        public ControllerProfilePage(bool isNewRegistration, bool beginFirmwareUpdate, Guid? controllerId, ProductType? productType)
        {
            _controllerId = controllerId;
            _productType = productType;

            _viewModel = new ControllerProfileViewModel(App.ApplicationService, App.TimeZoneService, App.SensorReadingConverter,
                App.RulesUpdateService, new AlertHandler(this), Navigation, App.ModulesService, App.CloudApiClient,
                isNewRegistration: isNewRegistration,
                beginFirmwareUpdate: beginFirmwareUpdate,
                willProceedToFinishHardwarePages: controllerId != null && productType != null);

            Title = App.ApplicationService.SelectedController?.IsRoom == true ? "Room Profile" : "Controller Profile";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            InitializeComponent();

            // Only this page's own view model can mark the page saved; the |= keeps _saved true
            // once it has been set.
            MessagingCenter.Subscribe<ControllerProfileViewModel>(this, "RefreshCurrentController", sender => _saved |= sender == _viewModel);

            // A read-only profile gets no delete item, no Ready status and no forwarding of
            // property changes.
            if (_viewModel.IsReadOnly)
                return;

            IncludeDeleteToolbarItem = !isNewRegistration;
            Status = SaveDeletePageStatus.Ready;
            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // OnDisappearing also runs when another page is pushed on top of this one; while the
            // page is still in the stack it has not been left, so nothing is torn down.
            if (Navigation.NavigationStack.Contains(this))
                return;

            MessagingCenter.Unsubscribe<ControllerProfileViewModel>(this, "RefreshCurrentController");
            var applicationService = App.ApplicationService;

            // The alert is shown on the main page because this page is already leaving.
            if (_showNotifyMeMessageOnExit && _viewModel.FirmwareUpdateInProcess)
                await new AlertHandler(applicationService.MainPage).DisplayAlert(
                    "The controller goes on updating its firmware. You will be notified when the update has finished.");

            if (!_saved)
                return;

            // The finish-hardware wizard takes precedence over logging out.
            if (_controllerId != null && _productType != null)
            {
                await new PageFactory().FinishHardwarePage(_controllerId.Value, _productType.Value);
            }
            else if (_logoutOnSave)
            {
                // The access token is cleared before the login page replaces the main page.
                await applicationService.SetApiAccessToken(null);
                applicationService.MainPage = new PageFactory().GetLoginPage();
            }
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Passes the changed property's name to the base page together with the view model's
            // saving and processing flags.
            OnChanged(e.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }
    }
}
