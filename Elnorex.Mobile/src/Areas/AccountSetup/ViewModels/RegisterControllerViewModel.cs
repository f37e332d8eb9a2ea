/*
 * Drives the setup screen that takes a device from its first contact with the cloud through
 * registration as a controller. Start polls the device's cloud status every few seconds until it
 * is online and any pending firmware update has finished. It then checks whether the device is
 * already registered or is a wireless module and, when a room is required, loads the
 * organization's rooms. Registration runs through RegisterDeviceCommand, either directly or after
 * a room is picked or created, and records the new controller's id and product type so that
 * dashboard navigation can open the hardware wizard. Progress reaches the view through bound flag
 * properties and string messages sent via the application service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.Hardware.Views;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Exceptions;
using Elnorex.Mobile.Extensions;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;
using Resources = Elnorex.Mobile.Resources;

namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    class RegisterControllerViewModel : BaseViewModel
    {
        /// <summary>
        /// Product ids that isWirelessModule treats as wireless modules; a device matching any of
        /// them counts as registered without a call to the registration service.
        /// </summary>
        private const int _irrigationModuleProductId = 7738;
        private const int _irrigationModuleWithSdi12ProductId = 8393;
        private const int _nutrientModuleProductId = 3954;
        private const int _nutrientModuleWithMultiSwitchProductId = 4649;
        private const int _weatherStationModuleProductId = 8029;
        private const int _rfRepeaterProductId = 9205;

        private readonly string _deviceId;
        private readonly bool _skipConnectionCheck;
        private readonly IApplicationService _applicationService;
        private readonly IRegisterControllerService _registerControllerService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IAlertHandler _alertHandler;
        private readonly IPageFactory _pageFactory;

        /// <summary>
        /// Nullable so that the first assignment, even of false, differs from the initial null and
        /// raises a property change; the getter reads null as false.
        /// </summary>
        private bool? _deviceIsRegistered;
        private bool _deviceIsOffline;
        private bool _checkingConnectionStatus;
        private bool _checkingRegistrationStatus;
        private bool _updatingFirmware;
        private string _deviceName;
        private bool _isRegistering;
        private bool _enterDeviceName;
        private bool _selectRoomScreen;
        private bool _needToAddNewHardwareVisible;
        private bool _registerDeviceButtonVisible;
        private bool _goToSettingsButtonVisible;
        private bool _goToDashboardButtonVisible;
        private bool _deviceRegistrationSucceeded;
        private Guid? _registeredControllerId;
        private ProductType? _registeredControllerModuleProductType;

        /// <summary>
        /// Start makes up to 12 status attempts, 5000 ms apart unless the connection check is
        /// skipped, so about a minute of waiting. Once a firmware update is seen the budget rises
        /// to 36 attempts in total, about three minutes.
        /// </summary>
        private const int _retryCount = 12;
        private const int _firmwareUpdateRetryCount = 36;
        private const int _retryDelay = 5000;

        /// <summary>
        /// Set on the first Start; afterwards Start returns early while any progress or result flag
        /// is still set.
        /// </summary>
        private bool _hasStarted;

        public AsyncCommand CreateNewRoomCommand { get; private set; }

        public bool PickedExistingRoom { get; private set; }
        /// <summary>
        /// Starts empty so the view never binds to null before Start loads rooms.
        /// </summary>
        private RoomToRegister[] _rooms = new RoomToRegister[] { };
        public RoomToRegister[] Rooms
        {
            get => _rooms;
            set
            {
                if (_rooms == value) return;
                _rooms = value;
                OnPropertyChanged();
            }
        }

        private bool _requiresRoomToRegister;

        private RoomToRegister _selectedRoom;
        public RoomToRegister SelectedRoom
        {
            get => _selectedRoom;
            set
            {
                // Compares by reference. Setting null only clears the selection, while any
                // non-null room starts registration through SelectTheRoom.
                if (_selectedRoom == value) return;
                _selectedRoom = value;
                OnPropertyChanged();

                if (_selectedRoom != null)
                {
                    SelectTheRoom(_selectedRoom);
                }
            }
        }

        /// <summary>
        /// SelectRoomScreen is cleared before the await, so a second selection made while a
        /// registration is running returns early. That allows one registration per showing of the
        /// room screen. registerDevice catches its own exceptions, which is why this method can
        /// stay fire-and-forget.
        /// </summary>
        private async void SelectTheRoom(RoomToRegister room)
        {
            if (!SelectRoomScreen) return;
            SelectRoomScreen = false;
            await registerDevice(room);
        }

        public bool RequiresRoomToRegister
        {
            get => _requiresRoomToRegister;
            set
            {
                if (_requiresRoomToRegister == value) return;
                _requiresRoomToRegister = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Static, so the value is shared by every instance and survives leaving this screen.
        /// </summary>
        public static bool JumpToWebWhenFinished { get; set; }
        public bool DeviceIsRegistered
        {
            get => _deviceIsRegistered ?? default;
            set
            {
                if (_deviceIsRegistered == value) return;
                _deviceIsRegistered = value;
                OnPropertyChanged();
            }
        }
        public bool DeviceIsOffline
        {
            get => _deviceIsOffline;
            set
            {
                if (_deviceIsOffline == value) return;
                _deviceIsOffline = value;
                OnPropertyChanged();
            }
        }
        public bool CheckingConnectionStatus
        {
            get => _checkingConnectionStatus;
            set
            {
                if (_checkingConnectionStatus == value) return;
                _checkingConnectionStatus = value;
                OnPropertyChanged();
            }
        }
        public bool CheckingRegistrationStatus
        {
            get => _checkingRegistrationStatus;
            set
            {
                if (_checkingRegistrationStatus == value) return;
                _checkingRegistrationStatus = value;
                OnPropertyChanged();
            }
        }
        public bool UpdatingFirmware
        {
            get => _updatingFirmware;
            set
            {
                if (_updatingFirmware == value) return;
                _updatingFirmware = value;
                OnPropertyChanged();
            }
        }
        public bool IsRegistering
        {
            get => _isRegistering;
            set
            {
                if (_isRegistering == value) return;
                _isRegistering = value;
                OnPropertyChanged();
            }
        }
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                _deviceName = value;
                OnPropertyChanged();
            }
        }
        public bool EnterDeviceName
        {
            get => _enterDeviceName;
            set
            {
                _enterDeviceName = value;
                OnPropertyChanged();
            }
        }
        public bool SelectRoomScreen
        {
            get => _selectRoomScreen;
            set
            {
                _selectRoomScreen = value;
                OnPropertyChanged();
            }
        }
        public bool NeedToAddNewHardwareVisible
        {
            get => _needToAddNewHardwareVisible;
            set
            {
                _needToAddNewHardwareVisible = value;
                OnPropertyChanged();
            }
        }

        public bool RegisterDeviceButtonVisible
        {
            get => _registerDeviceButtonVisible;
            set
            {
                _registerDeviceButtonVisible = value;
                OnPropertyChanged();
            }
        }
        public bool GoToSettingsButtonVisible
        {
            get => _goToSettingsButtonVisible;
            set
            {
                _goToSettingsButtonVisible = value;
                OnPropertyChanged();
            }
        }
        public bool GoToDashboardButtonVisible
        {
            get => _goToDashboardButtonVisible;
            set
            {
                _goToDashboardButtonVisible = value;
                OnPropertyChanged();
            }
        }
        public bool DeviceRegistrationSucceeded
        {
            get => _deviceRegistrationSucceeded;
            set
            {
                _deviceRegistrationSucceeded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the static flag is set and the last registerDevice call found both a
        /// controller id and a controller product type.
        /// </summary>
        public bool RequiresFinishHardwareWizard
        {
            get
            {
                return JumpToWebWhenFinished && _registeredControllerId.HasValue && _registeredControllerModuleProductType.HasValue;
            }
        }

        public AsyncCommand RegisterDeviceCommand { get; }
        public AsyncCommand ShowProfileCommand { get; }
        public AsyncCommand ShowDashboardCommand { get; }

        /// <summary>
        /// The initial state is written to the backing fields without notifications. Skipping the
        /// connection check starts the screen in the registration-check state; otherwise it starts
        /// in the connection-check state.
        /// </summary>
        public RegisterControllerViewModel(
            string deviceId,
            bool skipConnectionCheck,
            IApplicationService applicationService,
            IRegisterControllerService registerControllerService,
            ICloudApiClient cloudApiClient = null,
            IAlertHandler alertHandler = null,
            IPageFactory pageFactory = null)
        {
            _deviceId = deviceId;
            _skipConnectionCheck = skipConnectionCheck;
            _checkingConnectionStatus = !_skipConnectionCheck;
            _checkingRegistrationStatus = _skipConnectionCheck;
            _registerControllerService = registerControllerService;
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
            _pageFactory = pageFactory;
            _applicationService = applicationService;

            // Registration goes through checkIfNeedToEnterRoom, so a device that requires a room
            // is sent to room selection first.
            RegisterDeviceCommand = new AsyncCommand(checkIfNeedToEnterRoom);
            ShowProfileCommand = new AsyncCommand(showProfile);
            ShowDashboardCommand = new AsyncCommand(showDashboard);
            CreateNewRoomCommand = new AsyncCommand(CreateNewRoom);
        }

        private async Task CreateNewRoom()
        {
            // A cancelled prompt or a blank name is ignored.
            var resultingRoom = await _alertHandler.DisplayPrompt("Create a new room", "Enter the room name", "Create", "Cancel");
            if (!string.IsNullOrWhiteSpace(resultingRoom))
            {
                // Not awaited. The new room carries only a name, so PickedExistingRoom stays
                // false, and nothing happens unless the room screen is showing.
                SelectTheRoom(new RoomToRegister { RoomName = resultingRoom });
            }
        }

        public async Task Start()
        {
            // Because DeviceIsOffline is not in this list, a run that ended offline (with the
            // other flags cleared) can be started again; so can a run that ended in a failure
            // alert.
            if (_hasStarted && (CheckingRegistrationStatus || CheckingConnectionStatus || UpdatingFirmware || DeviceRegistrationSucceeded || SelectRoomScreen || DeviceIsRegistered || NeedToAddNewHardwareVisible))
            {
                return;
            }

            PickedExistingRoom = false;
            _hasStarted = true;

            // With the connection check skipped, the device is assumed connected. Its status is
            // fetched once, up front, only to learn the room requirement, the default name and
            // whether it is a wireless module.
            var isConnected = _skipConnectionCheck;
            var firmwareIsUpdating = false;
            var wirelessModule = false;
            Exception exception = null;
            // A local copy, so the firmware branch can extend the budget while the loop is
            // running.
            var retryCount = _retryCount;

            if (isConnected)
            {
                var boardStatus = await _cloudApiClient.GetControllerStatus(_deviceId);
                RequiresRoomToRegister = boardStatus?.requires_room_to_register ?? false;
                if (!string.IsNullOrWhiteSpace(boardStatus?.default_controller_name))
                {
                    DeviceName = boardStatus.default_controller_name;
                }
                wirelessModule = isWirelessModule(boardStatus?.product_id, boardStatus?.desired_product_type);
            }

            for (var i = 0; i < retryCount; i++)
            {
                try
                {
                    // No wait at all when skipping the connection check, so the first attempt goes
                    // straight to the registration check.
                    if (!_skipConnectionCheck)
                    {
                        await _applicationService.Delay(_retryDelay);
                    }

                    // Status is fetched again only while the device is offline or updating. Once
                    // it is connected with adequate firmware, the same iteration moves on to the
                    // registration check.
                    if (!isConnected || firmwareIsUpdating)
                    {
                        var boardStatus = await _cloudApiClient.GetControllerStatus(_deviceId);
                        RequiresRoomToRegister = boardStatus?.requires_room_to_register ?? false;
                        if (!string.IsNullOrWhiteSpace(boardStatus?.default_controller_name))
                        {
                            DeviceName = boardStatus.default_controller_name;
                        }
                        isConnected = boardStatus?.connected ?? false;
                        if (isConnected)
                        {
                            var currentFirmware = boardStatus.firmware_version;
                            var desiredFirmware = boardStatus.desired_firmware_version;
                            var targetedFirmware = boardStatus.targeted_firmware_release_version;
                            // Firmware counts as adequate when neither a desired nor a targeted
                            // version is set. An update is pending when the board is not a
                            // development board and the desired version (or the targeted one if no
                            // desired is set) differs from the current one. For example, current
                            // 5, desired null, targeted 6 gives 6 != 5, so it is updating; current
                            // 6, desired 6 is not.
                            var firmwareIsAdequate = !desiredFirmware.HasValue && !targetedFirmware.HasValue;
                            if (!boardStatus.development && !firmwareIsAdequate && (desiredFirmware ?? targetedFirmware) != currentFirmware)
                            {
                                // On first detection the view switches to firmware mode and the
                                // budget becomes 36. The counter i is not reset, so detecting the
                                // update at i = 3 leaves 32 more attempts.
                                if (!firmwareIsUpdating)
                                {
                                    CheckingConnectionStatus = false;
                                    UpdatingFirmware = true;
                                    firmwareIsUpdating = true;
                                    retryCount = _firmwareUpdateRetryCount;
                                }

                                // Skips the registration check until the reported firmware
                                // matches.
                                continue;
                            }

                            // When the update completes, the view returns to connection checking,
                            // and this same iteration continues into the registration check.
                            if (firmwareIsUpdating)
                            {
                                CheckingConnectionStatus = true;
                                UpdatingFirmware = false;
                                firmwareIsUpdating = false;
                            }
                        }

                        // With a null status both arguments are null, which yields false.
                        wirelessModule = isWirelessModule(boardStatus?.product_id, boardStatus?.desired_product_type);
                    }

                    if (isConnected && !firmwareIsUpdating)
                    {
                        CheckingConnectionStatus = false;
                        CheckingRegistrationStatus = true;
                        if (wirelessModule)
                        {
                            DeviceIsRegistered = true;
                            await _alertHandler.DisplayAlert(Resources.DialogPrompts.WirelessModuleSetupComplete);
                        }
                        else if (await _registerControllerService.IsControllerRegistered(_deviceId))
                        {
                            // Looks for the device among the locally cached controllers. When it
                            // is found, that controller becomes the selected one and other
                            // listeners are told it changed.
                            var registeredController = RegisterControllerService.GetMatchingController(_deviceId, _applicationService.Controllers);
                            if (registeredController != null)
                            {
                                _applicationService.SelectedController = await _cloudApiClient.GetContainer(registeredController.Id);
                                _applicationService.SendMessage<RegisterControllerViewModel>(this, "CurrentControllerChanged");
                            }

                            DeviceIsRegistered = true;
                        }

                        // Rooms are loaded only for unregistered devices that need one. The list
                        // keeps entries flagged IsRoom, sorted by name, through the static App
                        // clients.
                        if (!DeviceIsRegistered && RequiresRoomToRegister)
                        {
                            var rooms = await App.CloudApiClient.GetRooms(App.ApplicationService.CalculatedOrganizationId);
                            var parents = rooms.Where(r => r.IsRoom).OrderBy(c => c.Name).Select(r => new RoomToRegister { RoomId = r.Id, RoomName = r.Name });
                            Rooms = parents.ToArray();
                        }

                        CheckingRegistrationStatus = false;
                        // Announces completion, and the return ends polling. An exception anywhere
                        // above is caught and the loop retries. A connected device skips the
                        // status fetch, so the retry repeats only the registration check.
                        _applicationService.SendMessage<RegisterControllerViewModel>(this, "RegistrationCheckCompleted");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    continue;
                }
            }

            // A connected device with finished firmware gets here only after every remaining
            // attempt threw, so the last exception is shown. Any other outcome is reported as
            // offline.
            if (isConnected && !firmwareIsUpdating)
            {
                await displayRegistrationFailedAlert(exception);
            }
            else
            {
                // The offline state clears every progress flag so that only the offline view
                // remains.
                DeviceIsOffline = true;
                CheckingConnectionStatus = false;
                CheckingRegistrationStatus = false;
                UpdatingFirmware = false;
            }
        }

        private async Task displayRegistrationFailedAlert(Exception exception)
        {
            await _alertHandler.DisplayAlert(exception, "Error registering device");
        }

        /// <summary>
        /// Checks the product id first, then the desired product type. If both are null, or neither
        /// matches, the result is false.
        /// </summary>
        private static bool isWirelessModule(int? productId, ProductType? productType)
        {
            if (productId.HasValue)
            {
                switch (productId)
                {
                    case _nutrientModuleProductId:
                    case _nutrientModuleWithMultiSwitchProductId:
                    case _irrigationModuleProductId:
                    case _weatherStationModuleProductId:
                    case _irrigationModuleWithSdi12ProductId:
                    case _rfRepeaterProductId:
                        return true;
                }
            }

            if (productType.HasValue)
            {
                var modulePetType = productType.GetValueOrDefault();
                if (modulePetType == ProductType.WirelessNutrientModule || modulePetType == ProductType.WirelessWeatherStation)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// If the main page is not a flyout page, it is replaced by a new root page; otherwise the
        /// existing detail stack is popped to its root. The profile step follows only when the
        /// detail is a navigation page.
        /// </summary>
        private async Task navigateToDashboard(bool showProfile)
        {
            var mainPage = _applicationService.MainPage;
            if (!(mainPage is FlyoutPage flyoutPage))
            {
                flyoutPage = _pageFactory.GetRootPage();
                _applicationService.MainPage = flyoutPage;
            }
            else
            {
                await navigateToExistingDashboard(flyoutPage);
            }

            // Show profile page
            if (showProfile && flyoutPage is FlyoutPage fPage && fPage.Detail is NavigationPage navPage)
            {
                Guid? controllerId = null;
                ProductType? productType = null;
                // The controller id and product type are passed on only when the hardware wizard
                // is required, so the profile page otherwise receives nulls.
                if (RequiresFinishHardwareWizard)
                {
                    controllerId = _registeredControllerId.Value;
                    productType = _registeredControllerModuleProductType.Value;
                }

                // For an existing room, no profile page is pushed. The finish-hardware page opens
                // from the top page of the detail stack when both values are known; otherwise
                // navigation stops at the dashboard.
                if (PickedExistingRoom)
                {
                    if (controllerId.HasValue && productType.HasValue)
                    {
                        var page = fPage.Detail.Navigation.NavigationStack.LastOrDefault();
                        if (page != null)
                        {
                            await new PageFactory(page.Navigation).FinishHardwarePage(controllerId.Value, productType.Value);
                        }
                    }
                }
                else
                {
                    await navPage.PushAsync(new ControllerProfilePage(true, false, controllerId, productType));
                }
            }
        }

        /// <summary>
        /// Does nothing when the detail is not a navigation page.
        /// </summary>
        private static async Task navigateToExistingDashboard(FlyoutPage rootPage)
        {
            if (!(rootPage.Detail is NavigationPage navPage))
            {
                return;
            }

            await navPage.PopToRootAsync();
        }

        /// <summary>
        /// If a room is required, the view is asked by message to show room selection, and
        /// registration then waits for SelectedRoom or CreateNewRoom.
        /// </summary>
        private async Task checkIfNeedToEnterRoom()
        {
            if (RequiresRoomToRegister)
            {
                _applicationService.SendMessage<RegisterControllerViewModel>(this, "NeedToEnterRoom");
            }
            else
            {
                SelectRoomScreen = false;
                await registerDevice(null);
            }
        }

        private async Task registerDevice(RoomToRegister room)
        {
            try
            {
                IsRegistering = true;
                // Only a room with an id marks an existing room. The flag is not cleared here;
                // Start resets it.
                if (room != null)
                {
                    if (room.RoomId.HasValue)
                    {
                        PickedExistingRoom = true;
                    }
                }

                // The registered id and product type are cleared before the call, so a failed
                // registration leaves RequiresFinishHardwareWizard false.
                _applicationService.NeedToCheckSubscription = true;
                _registeredControllerId = null;
                _registeredControllerModuleProductType = null;

                var controllerResponse = await _registerControllerService.RegisterController(_deviceId, DeviceName, _skipConnectionCheck, room?.RoomId, room?.RoomName);
                // The new controller is added to the local cache before its container is fetched
                // and selected.
                _applicationService.Controllers.Add(controllerResponse);

                var cloudControllerResponse = await _cloudApiClient.GetContainer(controllerResponse.Id);
                _applicationService.SelectedController = cloudControllerResponse;
                _applicationService.SendMessage<RegisterControllerViewModel>(this, "RefreshControllers");
                // Prefers the controller id listed in the container metadata for this device, and
                // falls back to the container's Guid.
                var thisDeviceId = ControllerMetadataResponse.GetControllerId(_applicationService.SelectedController?.ControllerMetadata, _deviceId);

                var newControllerId = thisDeviceId ?? _applicationService.SelectedController?.Guid;
                // Keeps modules of type Cultivatorr, a Trolmaster controller type or
                // MasterController that belong to the new controller id. It then takes distinct
                // types and the lowest numeric enum value. The result is null when the container
                // has no modules or none match.
                var newControllerProductType = _applicationService.SelectedController?.ControllerModules
                    ?.Where(p => p.ProductType == ProductType.Cultivatorr
                        || p.ProductType.IsTrolmasterController()
                        || p.ProductType == ProductType.MasterController)
                    .Where(m => m.ContainerGuid == newControllerId)
                    .Select(m => (ProductType?)m.ProductType)
                    .Distinct()
                    .OrderBy(p => (int)p).FirstOrDefault();

                if (newControllerProductType.HasValue)
                {
                    _registeredControllerId = newControllerId;
                    _registeredControllerModuleProductType = newControllerProductType.Value;
                }

                _applicationService.SendMessage<RegisterControllerViewModel>(this, "DeviceRegistrationSucceeded");
            }
            catch (ControllerRegistrationException exception)
            {
                await displayRegistrationFailedAlert(exception.InnerException);
                _applicationService.SendMessage<RegisterControllerViewModel>(this, "DeviceRegistrationFailed");
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception);
                _applicationService.SendMessage<RegisterControllerViewModel>(this, "DeviceRegistrationFailed");
            }
            finally
            {
                // Cleared on every path so the view's busy state always ends.
                IsRegistering = false;
            }
        }

        /// <summary>
        /// Returns to the dashboard without opening the profile or hardware wizard.
        /// </summary>
        private async Task showDashboard()
        {
            await navigateToDashboard(false);
        }

        /// <summary>
        /// Returns to the dashboard and then opens the profile page or the hardware wizard, as
        /// navigateToDashboard decides.
        /// </summary>
        private async Task showProfile()
        {
            await navigateToDashboard(true);
        }
    }
}
