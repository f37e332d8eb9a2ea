/*
 * Changes modules, linked modules, motor controls and controllers through the cloud API, then
 * keeps the application's cached state and the physical device in step. Most changes follow the
 * same path: call the cloud API, edit the cached Container held by the application service in
 * place, then call updateController, which runs the device's "updateConfig" function. A device
 * failure becomes a "ControllerUpdateFailed" message instead of an exception, so cloud changes
 * stand even when the device is not updated. Removing a controller drops it from the application's
 * Controllers list and selects the first one left, then sends "CurrentControllerChanged" and
 * "CurrentControllerUpdated".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi;
using Module = Elnorex.Models.Api.Module;
using MotorControl = Elnorex.Models.Api.MotorControl;

namespace Elnorex.Mobile.Areas.Settings.Services
{
    internal class ModulesService : IModulesService
    {
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IControllerService _controllerService;

        public ModulesService(IApplicationService applicationService, ICloudApiClient cloudApiClient,
            IControllerService controllerService)
        {
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _controllerService = controllerService;
        }   
        /// <summary>
        /// The motor control is created in the cloud before the device config push and the
        /// controller refresh, so both see it. The cloud response is returned even if the device
        /// update failed.
        /// </summary>
        public async Task<MotorControlResponse> CreateMotorControl(string deviceId, MotorControl motorControl)
        {
            var response = await _cloudApiClient.PostMotorControl(motorControl);

            await updateController(deviceId);
            await _applicationService.RefreshController();

            return response;
        }

        public async Task DeleteController(Elnorex.Services.CloudApi.Models.Container controller)
        {
            // The controller must be in the application's Controllers list. If it is not, the
            // lookup throws before any cloud call is made.
            await deleteSelectedController(controller);

            // The new selection is picked only after the removal, so the deleted controller cannot
            // be picked again. It is null when no controllers remain.
            _applicationService.SelectedController = await getNewSelectedController();
            _applicationService.SendMessage<IModulesService>(this, "CurrentControllerChanged");
            _applicationService.SendMessage<IModulesService>(this, "CurrentControllerUpdated");
        }

        public async Task DeleteLinkedModule(Elnorex.Services.CloudApi.Models.ModuleResponse linkedToModule, string serialNumber, string deviceId)
        {
            await _cloudApiClient.DeleteLinkedModule(serialNumber);

            // Matching ignores case, so removing "ab12" also drops "AB12" from the cached list.
            linkedToModule.LinkedModules = linkedToModule.LinkedModules.Where(s =>
                !string.Equals(s, serialNumber, StringComparison.OrdinalIgnoreCase));

            await updateController(deviceId);
        }

        public async Task DeleteModule(Elnorex.Services.CloudApi.Models.ModuleResponse module)
        {
            var controller = _applicationService.SelectedController;

            // Room case: deleting a module from a room deletes the controller container behind it,
            // not the module record.
            if (controller?.IsRoom == true && !string.IsNullOrWhiteSpace(module.SerialNumber))
            {
                // StandaloneContainerGuid takes priority. The serial-number lookup is used only
                // when it is null.
                var controllerId = module.StandaloneContainerGuid ?? controller.GetControllerId(module.SerialNumber);

                if (controllerId.HasValue)
                {
                    await _cloudApiClient.DeleteController(controllerId.Value);

                    // The controller list is fetched again to see whether deleting that container
                    // also removed the room from the cloud.
                    var controllerResponse =
                        (await _cloudApiClient.GetControllers()).FirstOrDefault(c => c.Id == controller.Guid);

                    if (controllerResponse == null)
                    {
                        // The room is gone remotely, so it is removed locally and a new selection
                        // is made, as in DeleteController.
                        var controllerToDelete =
                            _applicationService.Controllers.First(c => c.Id == controller.Guid);
                        _applicationService.Controllers.Remove(controllerToDelete);

                        _applicationService.SelectedController = await getNewSelectedController();
                        _applicationService.SendMessage<IModulesService>(this, "CurrentControllerChanged");
                        _applicationService.SendMessage<IModulesService>(this, "CurrentControllerUpdated");
                    }
                    else
                    {
                        removeModuleFromRoom(module, controller);

                        // The module's standalone container may have its own module entry in the
                        // room. That entry is removed as well.
                        if (module.StandaloneContainerGuid != null)
                        {
                            var standaloneModule =
                                controller.Modules.FirstOrDefault(m => m.ContainerGuid == module.StandaloneContainerGuid);

                            if (standaloneModule != null)
                            {
                                removeModuleFromRoom(standaloneModule, controller);
                            }
                        }
                        
                        _applicationService.SendMessage<IModulesService>(this, "CurrentControllerUpdated");
                    }

                    // Ends the room case without the plain module delete and device push below.
                    // When no controller id is found, the code falls through to them.
                    return;
                }
            }

            // The module is the controller's own device or its standalone container, so the whole
            // controller is deleted.
            if (controller.DeviceId == module.SerialNumber || controller.Guid == module.StandaloneContainerGuid)
            {
                await DeleteController(controller);
                return;
            }

            await _cloudApiClient.DeleteModule(module.Guid);

            removeModuleFromRoom(module, controller);

            // The device to update is resolved from the container that held the module.
            var deviceId = controller.GetControllerDeviceId(module.ContainerGuid);
            await updateController(deviceId);
            _applicationService.SendMessage<IModulesService>(this, "CurrentControllerUpdated");
        }

        private static void removeModuleFromRoom(Elnorex.Services.CloudApi.Models.ModuleResponse module, Elnorex.Services.CloudApi.Models.Container controller)
        {
            // Matches by Guid, so the cached entry is removed even when it is a different object
            // from the one passed in.
            controller.Modules.Remove(controller.Modules.FirstOrDefault(m => m.Guid == module.Guid));
            removeSensorTriggersRelatedToModule(controller, module);
        }

        public async Task DeleteMotorControl(string deviceId, Guid id)
        {
            // Motor control deletion pushes the config to the given device and then notifies
            // listeners that the current controller changed.
            await _cloudApiClient.DeleteMotorControl(id);

            await updateController(deviceId);
            _applicationService.SendMessage<IModulesService>(this, "CurrentControllerUpdated");
        }

        public string GetDeleteModuleWarning(Elnorex.Services.CloudApi.Models.ModuleResponse module)
        {
            var controller = _applicationService.SelectedController;
            // Warning priority: if the module's serial resolves to a container holding a
            // multi-room module, the controller warning wins. Otherwise a multi-room module gets
            // its own warning, and null means no warning is needed.
            var controllerId = controller.GetControllerId(module.SerialNumber);
            
            if (controllerId != null && controller.Modules.Any(m => m.ContainerGuid == controllerId && m.IsMultiRoom))
            {
                return DialogPrompts.ControllerIsMultiRoomDeleteWarning;
            }

            if (module.IsMultiRoom)
            {
                return DialogPrompts.ModuleIsMultiRoomDeleteWarning;
            }

            return null;
        }

        public async Task<IEnumerable<VariableResult<NewModule>>> GetUnregisteredModules(string[] deviceIds)
        {
            // Asks each listed device for its "newModules" variable.
            var result = await _controllerService.GetVariable<NewModule>(
                deviceIds,
                "newModules",
                false,
                CancellationToken.None,
                true);

            var newModules = result?.ToArray();
            if (newModules == null || !newModules.Any())
            {
                // No devices reported new modules, so an empty array is returned and the cloud API
                // is not called.
                return new VariableResult<NewModule>[0];
            }

            // The cloud decides which of the reported serials are still unregistered. Only those
            // device results are kept.
            var unregisteredModules = await _cloudApiClient.GetUnregisteredModules(newModules.Select(m => m.Value.sn));
            
            return newModules.Where(m => unregisteredModules.Contains(m.Value.sn));
        }

        public async Task LinkModule(string deviceId, Elnorex.Services.CloudApi.Models.ModuleResponse linkToModule, NewModule newModule)
        {
            await _cloudApiClient.PostLinkedModule(
                new LinkedModule {LinkedToModuleId = linkToModule.Guid, SerialNumber = newModule.sn});

            // Union adds the new serial without duplicating one already linked.
            linkToModule.LinkedModules =
                linkToModule.LinkedModules.Union(new[] { newModule.sn });

            await updateController(deviceId);
        }

        public async Task<Elnorex.Services.CloudApi.Models.ModuleResponse> RegisterModule(Elnorex.Services.CloudApi.Models.Container controller, string deviceId, NewModule newModule)
        {
            // Builds the registration from the controller id for this device, the module type's
            // description as the name and, only for rooms, the room's Guid.
            var controllerId = controller.GetControllerId(deviceId);
            var productRegistration = new ProductRegistration
            {
                ContainerId = controllerId,
                Name = newModule.t.ToDescription(),
                SerialNumber = newModule.sn,
                RoomId = controller.IsRoom ? controller.Guid : (Guid?) null
            };

            await _cloudApiClient.PostProductRegistration(productRegistration);

            await updateController(deviceId);
            
            // The container is reloaded so the cached Modules list includes the newly registered
            // module.
            var container = await _cloudApiClient.GetContainer(controller.Guid);
            controller.Modules = container.Modules;
            
            // Returns null when no module has that serial, and throws if more than one does.
            return controller.Modules.SingleOrDefault(m => m.SerialNumber == newModule.sn);
        }

        /// <summary>
        /// The updateController parameter hides the method of the same name, so the call below uses
        /// this. Passing false saves the module in the cloud without a device config push.
        /// </summary>
        public async Task UpdateModule(string deviceId, Guid id, string name, GrowMedium? growMedium, Guid? aggregateModuleId, bool isHidden, bool enableOfflineAlerts, SoilECType? soilECType, bool updateController = true)
        {
            var module = new Module
            {
                Name = name,
                GrowMedium = growMedium,
                AggregateModuleId = aggregateModuleId,
                IsHidden = isHidden,
                EnableOfflineAlerts = enableOfflineAlerts,
                SoilECType = soilECType
            };

            await _cloudApiClient.PutModule(id, module);
            
            if (updateController)
            {
                await this.updateController(deviceId);
            }
        }

        public async Task UpdateMotorControl(string deviceId, Guid id, MotorControl motorControl)
        {
            await _cloudApiClient.PutMotorControl(id, motorControl);
            
            await updateController(deviceId);
        }

        private async Task deleteSelectedController(Elnorex.Services.CloudApi.Models.Container selectedContainer)
        {
            // The local entry is removed only after the cloud delete succeeds, so a failed call
            // leaves the list unchanged.
            var selectedController = _applicationService.Controllers.First(c => c.Id == selectedContainer.Guid);

            await _cloudApiClient.DeleteController(selectedController.Id);
            _applicationService.Controllers.Remove(selectedController);
        }

        private async Task<Elnorex.Services.CloudApi.Models.Container> getNewSelectedController()
        {
            // The first remaining controller becomes the selection. Its full container is fetched
            // because the list holds only controller responses.
            var controllerResponse = _applicationService.Controllers.FirstOrDefault();

            if (controllerResponse is null)
            {
                return null;
            }

            return await _cloudApiClient.GetContainer(controllerResponse.Id);
        }

        private static void removeSensorTriggersRelatedToModule(Elnorex.Services.CloudApi.Models.Container controller, Elnorex.Services.CloudApi.Models.ModuleResponse module)
        {
            if (controller.SensorTriggers == null)
            {
                return;
            }

            var moduleSensorIds = module.Sensors.Select(s => s.Guid).ToArray();

            var sensorTriggers = controller.SensorTriggers;

            // Remove every sensor trigger that refers to one of the module's sensors.
            var i = 0;
            // The index moves only when a trigger is kept, because RemoveAt shifts later items
            // down. For sensor ids {A} and triggers [A,B,A]: A at 0 is removed, giving [B,A]; B is
            // kept and i becomes 1; A is removed, leaving [B].
            while (i < sensorTriggers.Count)
            {
                if (!moduleSensorIds.Contains(sensorTriggers[i].SensorId))
                {
                    i++;
                    continue;
                }

                sensorTriggers.RemoveAt(i);
            }
        }

        private async Task updateController(string deviceId)
        {
            try
            {
                // Every exception is caught, so callers always go on with their local updates and
                // messages. A failed device update is reported only through the
                // "ControllerUpdateFailed" message.
                await _controllerService.PostFunctionCall(deviceId, "updateConfig", null, CancellationToken.None);
            }
            catch (Exception)
            {
                _applicationService.SendMessage<IModulesService>(this, "ControllerUpdateFailed");
            }
        }
    }
}
