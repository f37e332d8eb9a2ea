/*
 * Lists the modules that the selected controller reports as unregistered and lets the user pick
 * some. The picked modules are either registered with the controller or, when a target module was
 * passed in, linked to that module. Start runs the refresh command, which asks the modules service
 * for unregistered modules across the controller's device ids and turns each into a
 * RegisterModuleView sorted by display name. The register command calls registerModules or
 * linkModules; each returns true when the page must stay put (after an error, or after opening
 * module details) and false when the caller should pop it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Extensions;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Elnorex.Mobile.Areas.Settings.Services;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    internal class RegisterModulesViewModel : BaseViewModel
    {
        private readonly IModulesService _modulesService;
        private readonly IPageFactory _pageFactory;
        private readonly IApplicationService _applicationService;
        private readonly IAlertHandler _alertHandler;
        private readonly IHapticFeedbackService _hapticFeedbackService;
        /// <summary>
        /// Null until the first successful refresh; Start uses that to decide whether to show the
        /// loading state.
        /// </summary>
        private ICollection<RegisterModuleView> _registerModuleViews;
        private bool _isLoading;
        private bool _isRefreshing;
        private bool _isAddingNewModule;
        /// <summary>
        /// When set, selected modules are linked to this module instead of being registered.
        /// </summary>
        private readonly ModuleResponse _linkToModule;
        /// <summary>
        /// Read once in the constructor from the selected controller and passed on to the module
        /// details page.
        /// </summary>
        private readonly bool _hasNutrientControllerExpansion;
        private readonly ModulesViewModel _modulesViewModel;

        public ICollection<RegisterModuleView> RegisterModuleViews
        {
            get => _registerModuleViews;
            set 
            {
                _registerModuleViews = value;
                OnPropertyChanged(nameof(RegisterModuleViews));
            }
        }
        public bool IsLoading 
        {
            get => _isLoading;
            private set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public bool IsRefreshing 
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        public bool IsAddingNewModule
        {
            get => _isAddingNewModule;
            set
            {
                if (_isAddingNewModule == value) return;
                _isAddingNewModule = value;
                OnPropertyChanged(nameof(IsAddingNewModule));
            }
        }
        public AsyncCommand RefreshNewModulesCommand { get; protected set; }
        public AsyncCommand RegisterModulesCommand { get; protected set; }
        public AsyncCommand ScanBarcodeCommand { get; protected set; }

        public RegisterModulesViewModel(
            ModuleResponse linkToModule,
            ModulesViewModel modulesViewModel,
            IApplicationService applicationService = null,
            IModulesService modulesService = null,
            IPageFactory pageFactory = null,
            IAlertHandler alertHandler = null,
            IHapticFeedbackService hapticFeedbackService = null)
        {
            // All services default to null; with no application service this flag is false.
            _hasNutrientControllerExpansion = applicationService?.SelectedController?.HasNutrientModule ?? false;
            _linkToModule = linkToModule;
            _modulesViewModel = modulesViewModel;
            _modulesService = modulesService;
            _pageFactory = pageFactory;
            _applicationService = applicationService;
            _alertHandler = alertHandler;
            _hapticFeedbackService = hapticFeedbackService;
            RefreshNewModulesCommand = new AsyncCommand(refreshRegisterModuleViews);
            RegisterModulesCommand = new AsyncCommand(registerModules);
            ScanBarcodeCommand = new AsyncCommand(scanBarcode);
        }

        public async Task Start()
        {
            // Only the first load shows the full loading state; later refreshes rely on
            // IsRefreshing alone.
            if (RegisterModuleViews == null)
            {
                IsLoading = true;
            }
            await RefreshNewModulesCommand.Execute();
            IsLoading = false;
        }

        private static RegisterModuleView getRegisterModuleView(
            VariableResult<Elnorex.Models.Particle.NewModule> newModule,
            bool hasMultipleDeviceIds)
        {
            var deviceId = newModule.DeviceId;
            var controllerName = GetControllerName(
                App.ApplicationService?.SelectedController?.ControllerMetadata,
                deviceId);
            var displayName = $"{newModule.Value.t.ToDescription()} ({newModule.Value.sn})";
            // The controller name is added only when the controller has more than one device id;
            // serial 1234 on device Bay A then reads "type (1234 - Bay A)" instead of "type
            // (1234)".
            if (hasMultipleDeviceIds && !string.IsNullOrWhiteSpace(controllerName))
            {
                displayName = $"{newModule.Value.t.ToDescription()} ({newModule.Value.sn} - {controllerName})";
            }
            return new RegisterModuleView
            {
                NewModule = newModule.Value,
                DisplayName = displayName,
                DeviceId = newModule.DeviceId,
                ControllerName = controllerName
            };
        }

        public static string GetControllerName(
            IEnumerable<ControllerMetadataResponse> controllerMetadata,
            string deviceId)
        {
            // Returns null for a blank device id, for null metadata or when nothing matches;
            // otherwise returns the first entry with a matching device id and a non-empty
            // ControllerId, skipping null entries.
            if (string.IsNullOrWhiteSpace(deviceId)) return null;

            if (controllerMetadata != null)
            {
                foreach (ControllerMetadataResponse controller in controllerMetadata)
                {
                    if (controller is null || controller.ControllerDeviceId != deviceId || controller.ControllerId == Guid.Empty) continue;

                    return controller.ControllerName;
                }
            }
            
            return null;
        }

        private async Task<bool> linkModules(IEnumerable<RegisterModuleView> registerModuleViews)
        {
            try
            {
                // Modules are linked one at a time and each is deselected as soon as it succeeds,
                // so after a failure partway through only the remaining ones stay selected.
                foreach (var registerModuleView in registerModuleViews)
                {
                    await _modulesService.LinkModule(registerModuleView.DeviceId, _linkToModule, registerModuleView.NewModule);
                    registerModuleView.IsSelected = false;
                }
            }
            catch(Exception e)
            {
                await _alertHandler.DisplayAlert(e);
                // True tells registerModules not to pop the page.
                return true;
            }
            finally
            {
                // Reset on both success and failure.
                IsAddingNewModule = false;
            }

            // Sent only after every module has linked.
            _applicationService.SendMessage(this, "LinkedModulesUpdated");
            return false;
        }

        private async Task refreshRegisterModuleViews()
        {
            IsRefreshing = true;
            var controller = _applicationService.SelectedController;
            IEnumerable<VariableResult<Elnorex.Models.Particle.NewModule>> newModules = null;
            bool hasMultipleDeviceIds = false;
            try
            {
                var deviceIds = controller.GetDeviceIds();
                // More than one device id makes the display names include the controller name.
                hasMultipleDeviceIds = (deviceIds?.Length ?? 0) > 1;
                newModules = await _modulesService.GetUnregisteredModules(deviceIds);
            }
            catch (Exception)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerModuleRequestFailed);
                // The previous list stays as it was when the request fails.
                return;
            }
            finally
            {
                IsRefreshing = false;
            }

            // A null result becomes an empty list, which gets the placeholder below.
            var views = newModules
                ?.Select(m => getRegisterModuleView(m, hasMultipleDeviceIds))
                ?.OrderBy(v => v.DisplayName)
                ?.ToList() ?? new List<RegisterModuleView>();

            if (!views.Any())
            {
                // Placeholder row with DisableSelect set, shown instead of an empty list.
                views.Add(new RegisterModuleView { DisplayName = "No new modules were found.", DisableSelect = true });
            }

            RegisterModuleViews = views;
        }

        private async Task registerModules()
        {
            // A null list short-circuits the whole chain to null and becomes an empty array, which
            // is reported the same as no selection.
            var selectedModules = _registerModuleViews
                ?.Where(v => v.IsSelected)
                .ToArray() ?? Array.Empty<RegisterModuleView>();

            if (!selectedModules.Any())
            {
                await _alertHandler.DisplayAlert(ErrorMessages.NoModulesSelectedForRegistration);
                return;
            }

            IsAddingNewModule = true;
            if (_linkToModule == null)
            {
                // Either helper returns true when the page must not be popped.
                if (await registerModules(selectedModules)) return;
            }
            else
            {
                if (await linkModules(selectedModules)) return;
            }

            // Reached only after success that did not open a details page.
            await _pageFactory.PopNavigation();
        }

        private async Task<bool> registerModules(
            IReadOnlyCollection<RegisterModuleView> registerModuleViews)
        {
            // Holds the response of the last module registered; used only when exactly one was
            // selected.
            ModuleResponse moduleResponse = null;
            try
            {
                foreach (var registerModuleView in registerModuleViews)
                {
                    moduleResponse = await _modulesService.RegisterModule(_applicationService.SelectedController, registerModuleView.DeviceId, registerModuleView.NewModule);
                    registerModuleView.IsSelected = false;
                }
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
                return true;
            }
            finally
            {
                IsAddingNewModule = false;
            }

            _applicationService.SendMessage(this, "CurrentControllerUpdated");
            // Asks the modules list view model, if one was passed in, to reload.
            _modulesViewModel?.RefreshModules();

            // When a single module was registered its details page opens, and true is returned so
            // the caller does not also pop.
            if (registerModuleViews.Count == 1 && moduleResponse != null)
            {
                await _pageFactory.PushModuleDetailsPage(moduleResponse, _hasNutrientControllerExpansion);
                return true;
            }
            return false;
        }

        private async Task scanBarcode()
        {
            // Stops when camera permission is denied.
            if (await PermissionsManager.CameraPermissionDenied(_alertHandler)) return;
            // The scan page gets the same link target and parent view model as this page.
            await _pageFactory.PushScanRegisterModulePage(_linkToModule, _modulesViewModel, _hapticFeedbackService);
        }
    }
}
