/*
 * Drives the controller list screen. Expanding a group fills it with rows for the application
 * service's controllers in that group, and collapsing empties it; picking a group switches the
 * selection to group scope. Setting SelectedControllerViewModel raises PropertyChanged, and the
 * view model's own handler reacts by loading the full container from the cloud API. Around that
 * load it flags the application service as changing and sends changing and changed messages. After
 * a successful load it may offer a required firmware update that opens the profile page.
 */
using Elnorex.Mobile.Extensions;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Areas.ControllerList.Models;
using Elnorex.Models.Api;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
    internal class ControllersViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IAlertHandler _alertHandler;
        private readonly IPageFactory _pageFactory;
        private ControllerViewModel _selectedControllerViewModel;

        public ControllerViewModel SelectedControllerViewModel
        {
            get => _selectedControllerViewModel;
            set
            {
                if (Equals(value, _selectedControllerViewModel)) return;
                _selectedControllerViewModel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each get builds a new command. Rows are created lazily from the application service's
        /// controller list on expand and all dropped on collapse, so they reflect that list at the
        /// moment of expanding.
        /// </summary>
        public Command<ControllerGrouping> ControllerGroupExpandedCommand => new Command<ControllerGrouping>(g => {
            if (g == null) return;
            g.Key.IsExpanded = !g.Key.IsExpanded;

            if (g.Key.IsExpanded)
            {
                // The "(Unassigned)" header matches controllers whose GroupName is null; a header
                // "Lab" matches only GroupName "Lab", compared exactly.
                var key = g.Key.Name != "(Unassigned)" ? g.Key.Name : null;
                var controllers = App.ApplicationService.Controllers.Where(i => i.GroupName == key);
                foreach (var controller in controllers)
                {
                    g.Add(new ControllerViewModel{Controller = controller});
                }
            }
            else
            {
                g.Clear();
            }
        });

        /// <summary>
        /// Taps on an already selected group are ignored; otherwise the single selected controller
        /// is cleared before the group is named, then the change is announced.
        /// </summary>
        public Command<ControllerGrouping> ControllerGroupSelectedCommand => new Command<ControllerGrouping>( g => {
            if (g == null || g.Key.IsSelected)
            {
                return;
            }

            _applicationService.SelectedController = null;
            _applicationService.SelectedControllerGroup = g.Key.Name;
            _applicationService.SendMessage(this, MessageKeys.CurrentContainerChanged);
        });

        public ControllersViewModel(IApplicationService applicationService, ICloudApiClient cloudApiClient,
                IAlertHandler alertHandler = null, IPageFactory pageFactory = null)
        {
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
            _pageFactory = pageFactory;

            // Because the view model listens to its own notifications, assigning
            // SelectedControllerViewModel is what triggers loading the controller.
            PropertyChanged += onPropertyChanged;
        }

        private async void onPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Continues only for a SelectedControllerViewModel change whose controller id differs
            // from the application service's selected one, so re-selecting the current controller
            // causes no reload.
            if (propertyChangedEventArgs.PropertyName != nameof(SelectedControllerViewModel) ||
                _selectedControllerViewModel != null &&
                _applicationService.SelectedControllerId == _selectedControllerViewModel.Controller.Id)
            {
                return;
            }

            try
            {
                _applicationService.IsSelectedControllerChanging = true;
                _applicationService.TempLoadingControllerId = _selectedControllerViewModel.Controller.Id;
                _applicationService.SendMessage(this, MessageKeys.CurrentContainerChanging);

                // The flags are cleared and the changed message sent only after the fetched
                // container is stored as SelectedController.
                _applicationService.SelectedController = await _cloudApiClient.GetContainer(_selectedControllerViewModel.Controller.Id, true);
                _applicationService.IsSelectedControllerChanging = false;
                _applicationService.TempLoadingControllerId = null;
                _applicationService.SendMessage(this, MessageKeys.CurrentContainerChanged);
                await promptForRequiredFirmwareUpdate();
            }
            catch (Exception ex)
            {
                // A non-null temporary id means the failure happened during the load, not in the
                // firmware prompt, which runs after the id is cleared; only then are listeners
                // told and an alert shown.
                var wasLoading = _applicationService.TempLoadingControllerId != null;
                _applicationService.IsSelectedControllerChanging = false;
                _applicationService.TempLoadingControllerId = null;
                if (!wasLoading) return;

                _applicationService.SendMessage(this, MessageKeys.CurrentContainerChanged);
                var page = Application.Current?.MainPage;
                if (page != null) await page.DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async Task promptForRequiredFirmwareUpdate()
        {
            // The prompt needs a navigation stack as the flyout detail and a supplied alert
            // handler, else nothing happens.
            var rootPage = _applicationService.MainPage as FlyoutPage ?? _pageFactory.GetRootPage();
            var currentPage = rootPage.Detail;

            if (!(currentPage is NavigationPage navigationPage)) return;
            if (_alertHandler == null) return;

            // Only an explicit true together with a non-blank message leads to the prompt.
            var requiresUpdate = _applicationService.SelectedController.FirmwareOptions.RequiresFirmwareUpdate == true;
            var firmwareUpdateMessage = _applicationService.SelectedController.FirmwareOptions.RequiredFirmwareUpdateMessage;

            if (!requiresUpdate || string.IsNullOrWhiteSpace(firmwareUpdateMessage)) return;

            var confirm = await _alertHandler.Confirm(firmwareUpdateMessage);

            if (confirm)
            {
                // The push is posted to the UI thread and not awaited.
                Device.BeginInvokeOnMainThread(() =>
                {
                    navigationPage.PushAsync(new ControllerProfilePage(logoutOnSave: false, showNotifyMeMessageOnExit: true));
                });
            }
        }
    }
}
