/*
 * Builds the sensors dashboard for the selected controller. A refresh stops and drops the old
 * module sensor panels, then reloads the selected controllers into the shared
 * ISensorReadingsUpdater and rebuilds the lighting tiles, the module sensor panels and the camera
 * tiles, in that order. The updater holds both the controllers and the current panels, and its
 * completed and failed events are forwarded as application messages. Each module becomes one or
 * more panels depending on its product type, and each panel starts monitoring as soon as it is
 * created. Camera tiles are stopped and replaced on every refresh, and also whenever a
 * "DashboardCamerasUpdated" message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using SensorReading = Elnorex.Mobile.Areas.Dashboard.Models.SensorReading;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    /// <summary>
    /// Dashboard view model that adds lighting, sensor-module and camera sections on top of the
    /// shared dashboard behaviour in the base class.
    /// </summary>
    public class SensorsDashboardViewModel : DashboardViewModel
    {
        /// <summary>
        /// Replaced as a whole list, never edited in place, so each assignment raises one change
        /// notification for the bound view.
        /// </summary>
        public IEnumerable<LightingDashboardViewModel> LightingDashboardViewModels
        {
            get => _lightingDashboardViewModels;
            set
            {
                _lightingDashboardViewModels = value;
                OnPropertyChanged(nameof(LightingDashboardViewModels));
            }
        }

        public IEnumerable<NestCameraViewModel> NestCameraViewModels
        {
            get => _nestCameraViewModels;
            set
            {
                _nestCameraViewModels = value;
                OnPropertyChanged(nameof(NestCameraViewModels));
            }
        }

        /// <summary>
        /// Read-only access to the same updater that the panels and the App-wide reference use.
        /// </summary>
        public ISensorReadingsUpdater SensorReadingsUpdater => _sensorReadingsUpdater;

        private readonly ISensorReadingsUpdater _sensorReadingsUpdater;
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly IAlertHandler _alertHandler;
        private readonly INavigation _navigation;
        /// <summary>
        /// One instance per dashboard, shared by every lighting tile this view model creates.
        /// </summary>
        private readonly LightFixtureService _lightFixtureService = new LightFixtureService();
        private readonly IDateTimeFormatter _dateTimeFormatter;
        private readonly ITimeZoneService _timezoneService;
        private IEnumerable<LightingDashboardViewModel> _lightingDashboardViewModels;
        private IEnumerable<NestCameraViewModel> _nestCameraViewModels;

        public SensorsDashboardViewModel(ISensorReadingsUpdater sensorReadingsUpdater,
                                         IApplicationService applicationService,
                                         ICloudApiClient cloudApiClient,
                                         ISensorReadingFormatter sensorReadingFormatter,
                                         IAlertHandler alertHandler,
                                         INavigation navigation,
                                         IDateTimeFormatter dateTimeFormatter,
                                         ITimeZoneService timezoneService)
            : base(applicationService, cloudApiClient, alertHandler)
        {
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _sensorReadingFormatter = sensorReadingFormatter;
            _alertHandler = alertHandler;
            _navigation = navigation;
            _dateTimeFormatter = dateTimeFormatter;
            _timezoneService = timezoneService;
            _sensorReadingsUpdater = sensorReadingsUpdater;
            // Turns each completed update into an "EnvironmentRefreshCompleted" message listing
            // the modules that received readings.
            _sensorReadingsUpdater.SensorReadingsUpdated += (sender, args) => { sendEnvironmentRefreshCompletedMessage(args.SensorReadings); };
            _sensorReadingsUpdater.SensorReadingsUpdateFailed += sensorReadingsUpdater_OnSensorReadingsUpdateFailed;
            // Publishes this updater through the static App property, so the most recently
            // constructed dashboard's updater is the one reachable there.
            App.SensorReadingsUpdater = _sensorReadingsUpdater;

            // Any NestCameraViewModel can ask the dashboard to rebuild its camera tiles by sending
            // this message.
            MessagingCenter.Subscribe<NestCameraViewModel>(this, "DashboardCamerasUpdated", async m => await updateNestCameraViewModels());
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and its exceptions do not reach them.
        /// The order matters: old panels stop monitoring before new ones are built, and Controllers
        /// must be assigned before getModuleSensorsViewModels reads them.
        /// </summary>
        protected internal override async void RefreshSelectedContainer()
        {
            clearModuleSensors();

            MessagingCenter.Send(this, "EnvironmentRefreshStarted");
            // Null controllers are filtered out. If GetSelectedControllers returns null,
            // Controllers becomes null, and the module panel list is then built empty.
            _sensorReadingsUpdater.Controllers = (await GetSelectedControllers(_sensorReadingsUpdater.Controllers))?.Where(c => c != null);

            // Runs synchronously from SelectedController rather than from the updater's
            // controllers.
            updateLightingDashboardViewModels();

            ModuleSensorsViewModels = await getModuleSensorsViewModels();
            _sensorReadingsUpdater.ModuleSensorsViewModels = ModuleSensorsViewModels;

            await updateNestCameraViewModels();
            SetCustomLogo();
        }

        /// <summary>
        /// Stops every existing panel, then clears the reference held here and the one held by the
        /// updater, so readings are no longer routed to discarded panels.
        /// </summary>
        private void clearModuleSensors()
        {
            if (ModuleSensorsViewModels == null)
                return;

            foreach (var moduleSensorsViewModel in ModuleSensorsViewModels)
                moduleSensorsViewModel.StopMonitoring();

            ModuleSensorsViewModels = null;
            _sensorReadingsUpdater.ModuleSensorsViewModels = null;
        }

        /// <summary>
        /// Orders panels so that ungrouped modules come first with headings, then grouped modules
        /// come group by group without headings. For example, A (no group), B (Row1), C (none), D
        /// (Row1), E (Row2) yields A, C, B, D, E.
        /// </summary>
        private async Task addModuleSensorsViewModels(IEnumerable<ModuleResponse> allModules, ICollection<ModuleSensorsViewModel> moduleSensorsViewModels)
        {
            var modulesRemaining = allModules.ToList();
            var groupedModules = new List<List<ModuleResponse>>();
            var module4GroupItems = allModules.Where(m => !string.IsNullOrWhiteSpace(m.GroupName)).ToList();
            var uniqueGroupNames = new Dictionary<string, int>();
            var index = 0;

            // Takes every grouped module out of the remaining list, so that only ungrouped modules
            // are left for the first pass.
            foreach (var module in module4GroupItems)
            {
                modulesRemaining.Remove(module);

                if (!uniqueGroupNames.ContainsKey(module.GroupName))
                    uniqueGroupNames[module.GroupName] = index++;
            }

            // GroupBy keeps groups in the order their name first appears, and keeps modules within
            // each group in input order, which preserves the SortId order.
            groupedModules = module4GroupItems
                             .GroupBy(m => m.GroupName)
                             .Select(m => m.ToList())
                             .ToList();

            foreach (var moduleResponse in modulesRemaining)
                await addModuleSensorsViewModel(moduleResponse, moduleSensorsViewModels, showHeading: true, groupName: null);

            foreach (var group in groupedModules)
            {
                foreach (var groupItem in group)
                {
                    await addModuleSensorsViewModel(groupItem, moduleSensorsViewModels, showHeading: false, groupName: groupItem.GroupName);
                }
            }
        }

        /// <summary>
        /// Chooses how many panels a module becomes and which readings each panel shows. Each pair
        /// is a sensor type plus an optional sensor serial number.
        /// </summary>
        private async Task addModuleSensorsViewModel(ModuleResponse moduleResponse, ICollection<ModuleSensorsViewModel> moduleSensorsViewModels, bool showHeading, string groupName)
        {
            var moduleSerialNumber = moduleResponse.SerialNumber;

            // Multi-soil modules report either remote probes, each with its own serial number, or
            // fixed local channels.
            if (moduleResponse.ProductType.IsMultiSoilSensorModule())
            {
                var predicate1 = moduleResponse.Sensors?.Where(s
                                     => s.ParticleSensor == ParticleSensor.RemoteSoilElectricalConductivity ||
                                        s.ParticleSensor == ParticleSensor.RemoteSoilTemperature ||
                                        s.ParticleSensor == ParticleSensor.RemoteSoilVolumetricWaterContent);

                // When remote soil readings exist, the module becomes one panel named after the
                // module and containing every remote pair.
                if (predicate1.Any())
                {
                    var remoteSensorDevId = moduleResponse.Name ?? "";
                    // KeyValuePair equality compares both type and serial number, so two probes of
                    // the same type with different serial numbers both stay.
                    var particleTypesAndIds = predicate1.Select(s => new KeyValuePair<ParticleSensor, string>(s.ParticleSensor, s.SerialNumber)).Distinct();
                    var moduleSensorsViewModel = await getModuleSensorsViewModel(moduleResponse, remoteSensorDevId, moduleSerialNumber, particleTypesAndIds, showHeading, groupName);
                    moduleSensorsViewModels.Add(moduleSensorsViewModel);
                }
                else
                {
                    // Fixed channel 1 has no per-sensor serial number, so the value in each pair
                    // is null.
                    var particleSensors = new[]
                    {
                        new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilElectricalConductivity, null),
                        new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilTemperature, null),
                        new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilVolumetricWaterContent, null),
                    };

                    // An aggregate module shows its own name, or "Sensor Average" when that name
                    // is blank. A non-aggregate module is labelled as probe #1.
                    string name = moduleResponse.IsAggregate ? moduleResponse.Name : moduleResponse.Name + " - Sensor #1";
                    if (moduleResponse.IsAggregate)
                    {
                        name = moduleResponse.Name;
                        if (string.IsNullOrWhiteSpace(name))
                            name = "Sensor Average";
                    }

                    moduleSensorsViewModels.Add(await getModuleSensorsViewModel(moduleResponse, name, moduleSerialNumber, particleSensors, showHeading, groupName));

                    // Non-aggregate modules get three more panels for channels 2 to 4, so four
                    // panels in total.
                    if (!moduleResponse.IsAggregate)
                    {
                        var particleSensors2 = new[]
                        {
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilElectricalConductivity2, null),
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilTemperature2, null),
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilVolumetricWaterContent2, null),
                        };

                        var particleSensors3 = new[]
                        {
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilElectricalConductivity3, null),
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilTemperature3, null),
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilVolumetricWaterContent3, null),
                        };

                        var particleSensors4 = new[]
                        {
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilElectricalConductivity4, null),
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilTemperature4, null),
                            new KeyValuePair<ParticleSensor, string>(ParticleSensor.SoilVolumetricWaterContent4, null),
                        };

                        moduleSensorsViewModels.Add(await getModuleSensorsViewModel(moduleResponse, moduleResponse.Name + " - Sensor #2", moduleSerialNumber, particleSensors2, showHeading, groupName));
                        moduleSensorsViewModels.Add(await getModuleSensorsViewModel(moduleResponse, moduleResponse.Name + " - Sensor #3", moduleSerialNumber, particleSensors3, showHeading, groupName));
                        moduleSensorsViewModels.Add(await getModuleSensorsViewModel(moduleResponse, moduleResponse.Name + " - Sensor #4", moduleSerialNumber, particleSensors4, showHeading, groupName));
                    }
                }
            }
            else if (moduleResponse.VendorProductName == "HXG" || moduleResponse.VendorProductName == "HXT")
            {
                for (byte i = 0; i < 8; i++)
                {
                    // The starting input steps by three: i=0 covers inputs 0,1,2, and i=7 covers
                    // 21,22,23. That is 24 inputs, well within byte range.
                    var firstByte = (byte) (i * 3);
                    var particleSensors = new[]
                    {
                        new KeyValuePair<ParticleSensor, string>(firstByte.GetAnalogInput(),                null),
                        new KeyValuePair<ParticleSensor, string>(((byte) (firstByte + 1)).GetAnalogInput(), null),
                        new KeyValuePair<ParticleSensor, string>(((byte) (firstByte + 2)).GetAnalogInput(), null)
                    };

                    // Labels run from "Name - Sensor #1" through "Name - Sensor #8".
                    moduleSensorsViewModels.Add(await getModuleSensorsViewModel(moduleResponse, $"{moduleResponse.Name} - Sensor #{i + 1}", moduleSerialNumber, particleSensors, showHeading, groupName));
                }
            }
            else
            {
                // Any other module becomes a single panel holding each distinct type and serial
                // pair it reports.
                var particleTypesAndIds = moduleResponse.Sensors
                                                        .Select(s => new KeyValuePair<ParticleSensor, string>(s.ParticleSensor, s.SerialNumber))
                                                        .Distinct();

                var moduleSensorsViewModel = await getModuleSensorsViewModel(moduleResponse, moduleResponse.Name, moduleSerialNumber, particleTypesAndIds, showHeading, groupName);
                moduleSensorsViewModels.Add(moduleSensorsViewModel);
            }
        }

        /// <summary>
        /// Returns an empty list when the updater has no controllers, which leaves the dashboard
        /// with no module panels.
        /// </summary>
        private async Task<IEnumerable<ModuleSensorsViewModel>> getModuleSensorsViewModels()
        {
            var moduleSensorsViewModels = new List<ModuleSensorsViewModel>();

            if (_sensorReadingsUpdater.Controllers == null)
                return moduleSensorsViewModels;

            // Flattens modules from all controllers and sorts them by SortId, which is a stable
            // sort, so equal SortIds keep controller order. Modules with null or empty sensor
            // lists are then dropped.
            var environmentModules = _sensorReadingsUpdater.Controllers
                                                           .Where(c => c.Modules != null)
                                                           .SelectMany(c => c.Modules)
                                                           .OrderBy(m => m.SortId)
                                                           .ToArray()
                                                           .Where(m => m.Sensors != null && m.Sensors.Any())
                                                           .ToArray();


            await addModuleSensorsViewModels(environmentModules, moduleSensorsViewModels);

            return moduleSensorsViewModels;
        }

        /// <summary>
        /// The panel starts monitoring before it is returned, and it is visible unless the module
        /// is hidden. Gauge summaries load only when the gauges dashboard is enabled, and are
        /// awaited, so the caller adds the panel after the load finishes.
        /// </summary>
        private async Task<ModuleSensorsViewModel> getModuleSensorsViewModel(ModuleResponse module, string moduleName, string serialNumber, IEnumerable<KeyValuePair<ParticleSensor, string>> particleSensors, bool showHeading, string groupName)
        {
            var moduleOverviewViewModel = new ModuleSensorsViewModel(moduleName, module.Guid, module.ProductType, serialNumber, !module.IsHidden, particleSensors, _sensorReadingsUpdater, _cloudApiClient, _sensorReadingFormatter, _applicationService, _dateTimeFormatter, _timezoneService, groupName);
            moduleOverviewViewModel.ShowHeading = showHeading;
            moduleOverviewViewModel.StartMonitoring();

            if (_applicationService.UseGaugesDashboard)
                await moduleOverviewViewModel.LoadGaugeSummaries();

            return moduleOverviewViewModel;
        }

        /// <summary>
        /// The camera tile is started before it is returned, so each tile in the list is already
        /// running.
        /// </summary>
        private NestCameraViewModel getNestCameraViewModel(Elnorex.Services.NestApi.Models.NestCamera nestCamera)
        {
            var vm = new NestCameraViewModel(nestCamera, _applicationService, _cloudApiClient, _navigation, _alertHandler);
            vm.Start();
            return vm;
        }

        /// <summary>
        /// Keeps only cameras whose device_id is in the user's chosen dashboard camera list. An
        /// unsuccessful result or any exception yields an empty array, so cameras can never fail a
        /// refresh.
        /// </summary>
        private async Task<NestCameraViewModel[]> getNestCameraViewModels()
        {
            try
            {
                var result = await _cloudApiClient.GetNestCameras();

                if (result?.IsSuccess == true)
                {
                    return result.Cameras
                                 .Where(c => _applicationService.DashboardCameras.Contains(c.device_id))
                                 .Select(getNestCameraViewModel)
                                 .ToArray();
                }
            }
            catch (Exception)
            {
            }

            return new NestCameraViewModel[] { };
        }

        /// <summary>
        /// Sends each module serial number once, however many readings that module had in the
        /// update.
        /// </summary>
        private void sendEnvironmentRefreshCompletedMessage(IEnumerable<SensorReading> argsSensorReadings)
        {
            var moduleSerialNumbersWithSensorReadings = argsSensorReadings.Select(r => r.ModuleSerialNumber).Distinct();
            _applicationService?.SendMessage(this, "EnvironmentRefreshCompleted", moduleSerialNumbersWithSensorReadings);
        }

        /// <summary>
        /// Forwards the updater's exception to listeners of "EnvironmentRefreshFailed".
        /// </summary>
        private void sensorReadingsUpdater_OnSensorReadingsUpdateFailed(object sender, SensorReadingsUpdateFailedEventArgs eventArgs)
        {
            _applicationService.SendMessage(this, "EnvironmentRefreshFailed", eventArgs.Exception);
        }

        /// <summary>
        /// Light devices on the controller's analog expansion, filtered against the same controller
        /// schedules.
        /// </summary>
        private IEnumerable<LightingDashboardViewModel> getLightingDashboardViewModelsForAnalogExpansion(Container controller)
        {
            return getLightingDashboardViewModels(controller.AnalogExpansionLightDevices, controller.Schedules);
        }

        /// <summary>
        /// Collects devices from every module on the selected controller whose product type is a
        /// lighting controller.
        /// </summary>
        private IEnumerable<LightingDashboardViewModel> getLightingDashboardViewModelsForController()
        {
            var controller = _applicationService.SelectedController;

            var lightingControllerDevices = controller.Modules
                                                      .Where(m => m.ProductType.IsLightingController())
                                                      .SelectMany(m => m.Devices);

            return getLightingDashboardViewModels(lightingControllerDevices, controller.Schedules);
        }

        /// <summary>
        /// Creates a tile only for devices that are targeted by at least one active schedule.
        /// </summary>
        private IEnumerable<LightingDashboardViewModel> getLightingDashboardViewModels(IEnumerable<DeviceResponse> lightingControllerDevices, IList<DeviceScheduleResponse> schedules)
        {
            var lightingDashboardViewModels = new List<LightingDashboardViewModel>();

            foreach (var device in lightingControllerDevices)
            {
                // The negated All is the same as "some schedule is active and targets this
                // device", either as its main DeviceId or in AdditionalDeviceIds. For example,
                // with inactive S1 on X and active S2 listing X as an additional device, X gets a
                // tile.
                if (!schedules.All(s => !s.IsActive || (s.DeviceId != device.Guid && !s.AdditionalDeviceIds.Contains(device.Guid))))
                    lightingDashboardViewModels.Add(new LightingDashboardViewModel(_applicationService, _lightFixtureService, device.Guid, device.Name));
            }

            return lightingDashboardViewModels;
        }

        /// <summary>
        /// When no lighting controller is selected, the previous lighting tiles are left unchanged.
        /// </summary>
        private void updateLightingDashboardViewModels()
        {
            if (!_applicationService.LightingControllerIsSelected)
                return;

            var lightingDashboardViewModels = new List<LightingDashboardViewModel>();

            lightingDashboardViewModels.AddRange(getLightingDashboardViewModelsForController());
            lightingDashboardViewModels.AddRange(getLightingDashboardViewModelsForAnalogExpansion(_applicationService.SelectedController));

            // Assigned once after both sources are collected, so the view gets a single change
            // notification.
            LightingDashboardViewModels = lightingDashboardViewModels;
        }

        /// <summary>
        /// Stops each current camera tile before replacing the list. With no selected controller,
        /// the list becomes empty without calling the camera service.
        /// </summary>
        private async Task updateNestCameraViewModels()
        {
            if (NestCameraViewModels != null)
            {
                foreach (var nestCameraViewModel in NestCameraViewModels)
                    nestCameraViewModel.Stop();
            }

            NestCameraViewModels = _applicationService.SelectedController == null
                                       ? new NestCameraViewModel[] { }
                                       : await getNestCameraViewModels();
        }
    }
}
