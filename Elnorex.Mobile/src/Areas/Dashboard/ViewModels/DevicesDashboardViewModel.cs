/*
 * Builds and maintains the dashboard's device panels for the selected controller or controller
 * group. When the base class signals a selection change, RefreshSelectedContainer stops the old
 * panels and loads containers. It then passes them to the shared device-state updater and derives
 * module panels grouped by module kind and group name. Each panel starts monitoring when created
 * and is stopped on the next refresh. Updates and failures reported by the updater are forwarded
 * as application messages carrying the refreshed module serial numbers or the exception.
 */
using Elnorex.Services.CloudApi.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;
using Elnorex.Models.Api;
using System.Linq;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    class DevicesDashboardViewModel : DashboardViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IAlertHandler _alertHandler;
        private readonly IControllerService _controllerService;
        private readonly IDeviceStatesUpdater _deviceStatesUpdater;

        /// <summary>
        /// The updater is dereferenced here to subscribe to its events, so it must not be null,
        /// while the other services default to null. The instance is also published on
        /// App.DeviceStatesUpdater.
        /// </summary>
        public DevicesDashboardViewModel(IDeviceStatesUpdater deviceStatesUpdater, IApplicationService applicationService = default, ICloudApiClient cloudApiClient = default, IAlertHandler alertHandler = default, IControllerService controllerService = default)
            : base(applicationService, cloudApiClient, alertHandler)
        {
            _applicationService = applicationService;
            _alertHandler = alertHandler;
            _controllerService = controllerService;
            _deviceStatesUpdater = deviceStatesUpdater;

            _deviceStatesUpdater.DeviceStatesUpdated += (sender, args) => sendEnvironmentRefreshCompletedMessage(args);
            _deviceStatesUpdater.DeviceStatesUpdateFailed += deviceStatesUpdater_OnSensorReadingsUpdateFailed;
            App.DeviceStatesUpdater = _deviceStatesUpdater;
        }

        public IDeviceStatesUpdater DeviceStatesUpdater => _deviceStatesUpdater;

        /// <summary>
        /// The steps must run in this order. Old panels are stopped first, and the updater's
        /// current controllers let GetSelectedControllers skip an unchanged fetch. The updater's
        /// Controllers must be set before getModuleDevicesViewModels, because that method reads
        /// them back from the updater.
        /// </summary>
        protected internal override async void RefreshSelectedContainer()
        {
            clearModuleDevices();
            MessagingCenter.Send(this, "EnvironmentRefreshStarted");
            var selectedContainers = await GetSelectedControllers(_deviceStatesUpdater.Controllers);
            // A null result stays null, which getModuleDevicesViewModels treats as having no
            // controllers.
            var selectedContainer = selectedContainers?.ToArray();
            _deviceStatesUpdater.Controllers = selectedContainer;
            ModuleDevicesViewModels = getModuleDevicesViewModels();
            _deviceStatesUpdater.ModuleDevicesViewModels = ModuleDevicesViewModels;
            SetCustomLogo();
        }

        private void clearModuleDevices()
        {
            if (ModuleDevicesViewModels == null)
                return;

            // Each panel is stopped before it is dropped, because every panel starts monitoring
            // when it is created.
            foreach (var moduleDevicesViewModel in ModuleDevicesViewModels)
            {
                moduleDevicesViewModel.StopMonitoring();
            }
            ModuleDevicesViewModels = null;

            _deviceStatesUpdater.ModuleDevicesViewModels = null;
        }

        private void deviceStatesUpdater_OnSensorReadingsUpdateFailed(object sender, DeviceStatesUpdateFailedEventArgs eventArgs)
        {
            // Forwards the updater's exception in an EnvironmentRefreshFailed message.
            _applicationService.SendMessage<DevicesDashboardViewModel, Exception>(this, "EnvironmentRefreshFailed", eventArgs.Exception);
        }

        /// <summary>
        /// Combines all non-hidden modules of one kind into a single panel under the given name. If
        /// there are none or all are hidden, it returns an empty list and leaves isFirstModule
        /// unchanged.
        /// </summary>
        private IEnumerable<ModuleDevicesViewModel> getGroupedViewModels(ICollection<ModuleResponse> modules, string ungroupedModuleName, ref bool isFirstModule)
        {
            var viewModels = new List<ModuleDevicesViewModel>();

            var visibleModules = modules.Where(m => !m.IsHidden).ToArray();
            if (visibleModules.Any())
            {
                viewModels.Add(getModuleDevicesViewModel(ungroupedModuleName, visibleModules.Select(s => s.SerialNumber), isFirstModule, false));
                isFirstModule = false;
            }

            return viewModels;
        }

        private ModuleDevicesViewModel getModuleDevicesViewModel(string moduleName, IEnumerable<string> serialNumbers, bool isFirstModule, bool isHidden)
        {
            var viewModel = new ModuleDevicesViewModel(
                moduleName,
                isFirstModule,
                serialNumbers,
                !isHidden,
                _deviceStatesUpdater,
                _applicationService,
                _controllerService,
                _alertHandler);

            // Monitoring starts at once, so each returned panel must later be stopped by
            // clearModuleDevices.
            viewModel.StartMonitoring();

            return viewModel;
        }

        /// <summary>
        /// Panels come in a fixed order: individual multi-device modules, named groups, dosing
        /// pumps, lights, power links, dehum modules, then motor controls. Only the first
        /// non-hidden panel is marked first.
        /// </summary>
        private IEnumerable<ModuleDevicesViewModel> getModuleDevicesViewModels()
        {
            var controllers = _deviceStatesUpdater.Controllers;

            var viewModels = new List<ModuleDevicesViewModel>();

            // The list is empty when containers haven't loaded or nothing is selected.
            if (controllers == null || _applicationService.SelectedController == null)
                return viewModels;

            // The selected controller's own module list wins. Only when it is null are the modules
            // of all loaded containers merged, skipping null lists and null entries.
            var modules = (_applicationService.SelectedController.Modules ?? controllers.Where(c => c.Modules != null).SelectMany(c => c.Modules).Where(c => c != null)).ToArray();
            // Candidates are multi-device modules with at least one device passing
            // isDeviceVisibleForMultiDeviceModule.
            var ungroupedModules = modules.Where(m => !m.ProductType.IsSingleDevice() && (m.Devices?.Any(isDeviceVisibleForMultiDeviceModule) ?? false)).ToList();
            var irrigatorModules = modules.Where(m => m.ProductType == ProductType.Irrigator);
            var namedNotGroupedModules = ungroupedModules.Where(m => !string.IsNullOrWhiteSpace(m.GroupName)).ToList();

            var namedModulesGroupList = new Dictionary<string, int>();
            var groupIndex = 0;

            // Modules with a group name are moved out of the individual list so they appear only
            // in their named group.
            foreach (var m in namedNotGroupedModules)
            {
                ungroupedModules.Remove(m);
                if (!namedModulesGroupList.ContainsKey(m.GroupName))
                {
                    namedModulesGroupList[m.GroupName] = groupIndex++;
                }
            }

            // GroupBy keeps first-appearance order, so groups follow the order of their first
            // listed module.
            var namedModulesGroup = namedNotGroupedModules.GroupBy(m => m.GroupName).Select(m => m.ToList()).ToList();

            var isFirstModule = true;

            // Example: X (no group name, visible), plus Y (hidden) and Z (visible) both in group
            // A. X gets its own panel marked first. Then one panel named A holds serials Y and Z;
            // it is visible because not every member is hidden, and it is not marked first.
            foreach (var ungroupedModule in ungroupedModules)
            {
                var isHidden = ungroupedModule.IsHidden;
                // A hidden module is never marked first and does not use up the flag.
                viewModels.Add(getModuleDevicesViewModel(ungroupedModule.Name, new[] {ungroupedModule.SerialNumber}, isFirstModule && !isHidden, isHidden));
                if (!isHidden)
                    isFirstModule = false;
            }

            foreach (var group in namedModulesGroup)
            {
                var moduleName = group[0].GroupName;
                var serialNumbers = group.Select(g => g.SerialNumber);
                var isHidden = group.All(g => g.IsHidden);
                viewModels.Add(getModuleDevicesViewModel(moduleName, serialNumbers, isFirstModule && !isHidden, isHidden));
                if (!isHidden)
                    isFirstModule = false;
            }

            // All irrigators go into one panel that is shown regardless of their hidden flags.
            if (irrigatorModules.Any())
            {
                viewModels.Add(getModuleDevicesViewModel(
                    "Dosing Pumps",
                    irrigatorModules.Select(s => s.SerialNumber),
                    isFirstModule,
                    false));

                isFirstModule = false;
            }

            var lightModules = modules.Where(m => m.ProductType.IsLightFixture()).ToArray();
            var powerLinkModules = modules.Where(m => m.ProductType.IsPowerLink()).ToArray();
            var dehumModules = modules.Where(m => m.ProductType == ProductType.DehumidificationInterface).ToArray();
            var motorControlModules = modules.Where(m => m.ProductType.HasMotorControlDevices()).ToArray();

            viewModels.AddRange(getGroupedViewModels(lightModules, "Lights", ref isFirstModule));
            viewModels.AddRange(getGroupedViewModels(powerLinkModules, "Power Links", ref isFirstModule));
            viewModels.AddRange(getGroupedViewModels(dehumModules, "Dehum Modules", ref isFirstModule));
            viewModels.AddRange(getGroupedViewModels(motorControlModules, "Motor Controls", ref isFirstModule));
            return viewModels;
        }

        private bool isDeviceVisibleForMultiDeviceModule(DeviceResponse d)
        {
            // Motor-control devices are excluded. So is any device already used as the open or
            // close device of a motor control on any module of the selected controller.
            if (d.DeviceType == DeviceType.MotorControl)
                return false;

            var alreadyAssignedMotorControlDevices = (_applicationService.SelectedController.Modules ?? Enumerable.Empty<ModuleResponse>()).Select(m => m.MotorControl)
                .Where(c => c != null).Where(m => m.OpenDeviceId == d.Guid || m.CloseDeviceId == d.Guid);

            return !alreadyAssignedMotorControlDevices.Any();
        }

        private void sendEnvironmentRefreshCompletedMessage(DeviceStatesUpdatedEventArgs args)
        {
            // Each module is named once even if several of its devices updated. For example,
            // states from serials S1, S1 and S2 send [S1, S2].
            var serialNumbers = args.DeviceStates.Select(r => r.ModuleSerialNumber).Distinct();
            _applicationService?.SendMessage(this, "EnvironmentRefreshCompleted", serialNumbers);
        }
    }
}
