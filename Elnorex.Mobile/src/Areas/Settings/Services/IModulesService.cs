/*
 * A contract for managing a controller's modules and motor controls: finding unregistered modules,
 * registering, linking, updating and deleting them, and deleting a whole controller. The aliases
 * fix which Container, ModuleResponse and MotorControl types the signatures use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Container = Elnorex.Services.CloudApi.Models.Container;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using MotorControl = Elnorex.Models.Api.MotorControl;

namespace Elnorex.Mobile.Areas.Settings.Services
{
    public interface IModulesService
    {
        Task<MotorControlResponse> CreateMotorControl(string deviceId, MotorControl motorControl);
        Task DeleteController(Container controller);
        Task DeleteLinkedModule(ModuleResponse linkedToModule, string serialNumber, string deviceId);
        Task DeleteModule(ModuleResponse module);
        Task DeleteMotorControl(string deviceId, Guid id);
        /// <summary>
        /// Synchronous: it builds the warning text from the module alone.
        /// </summary>
        string GetDeleteModuleWarning(ModuleResponse module);
        /// <summary>
        /// Returns one VariableResult per device id that is queried.
        /// </summary>
        Task<IEnumerable<VariableResult<NewModule>>> GetUnregisteredModules(string[] deviceIds);
        Task LinkModule(string deviceId, ModuleResponse linkToModule, NewModule newModule);
        Task<ModuleResponse> RegisterModule(Container controller, string deviceId, NewModule newModule);

        /// <summary>
        /// The nullable parameters allow absent values; updateController defaults to true.
        /// </summary>
        Task UpdateModule(string deviceId, Guid id, string name, GrowMedium? growMedium, Guid? aggregateModuleId,
                          bool isHidden, bool enableOfflineAlerts, SoilECType? soilECType, bool updateController = true);
        
        Task UpdateMotorControl(string deviceId, Guid id, MotorControl motorControl);
    }
}
