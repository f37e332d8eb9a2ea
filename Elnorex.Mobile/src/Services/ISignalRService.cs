/*
 * Declares a live-update contract for controllers. Events push new readings, device states, dosing
 * recipes and configuration progress, with each payload wrapped in SignalREventArg<T>. The Get
 * methods pull one controller's current data on request as Tasks. Streaming starts for an array of
 * controller ids and stops with a call that takes no arguments.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// A service manage a SignalR connection and receive updates.
    /// </summary>
    public interface ISignalRService
    {
        event EventHandler<SignalREventArg<IEnumerable<ParticleDataPoints>>> NewDeviceDataPoints;
        event EventHandler<SignalREventArg<DeviceStates>> NewDeviceStates;
        event EventHandler<SignalREventArg<ActiveDosingRecipesResponse>> NewDosingRecipes;
        event EventHandler<SignalREventArg<string>> FirmwareUpdateStatus;
        /// <summary>
        /// These four bool events form Loading and Completed pairs for the config API and config
        /// storage.
        /// </summary>
        event EventHandler<SignalREventArg<bool>> ConfigAPILoading;
        event EventHandler<SignalREventArg<bool>> ConfigAPICompleted;
        event EventHandler<SignalREventArg<bool>> ConfigStorageLoading;
        event EventHandler<SignalREventArg<bool>> ConfigStorageCompleted;
        /// <summary>
        /// Uses the non-generic EventHandler, so it carries no payload beyond the sender.
        /// </summary>
        event EventHandler TokenChanged;

        string Url { get; set; }
        string Token { get; set; }
        UnitOfMeasure TempUnitOfMeasure { get; set; }
        UnitOfMeasure TdsUnitOfMeasure { get; set; }
        UnitOfMeasure VpdUnitOfMeasure { get; set; }
        UnitOfMeasure LightLevelUnitOfMeasure { get; set; }

        Task StartStreaming(string[] controllerIds);
        Task StopStreaming();

        Task<IEnumerable<ParticleDataPoints>> GetRawReadings(string controllerId, bool bypassDatabase);
        Task<IEnumerable<DeviceStates>> GetStates(string controllerId);
        Task<IEnumerable<ManualTaskState>> GetManualTasks(string controllerId);
        Task<ActiveDosingRecipesResponse> GetDosingRecipeStates(string controllerId);
        Task<IEnumerable<NewModule>> GetNewModules(string controllerId);

        /// <summary>
        /// Arguments travel as one string, so the caller encodes any structure in them.
        /// </summary>
        Task ControllerCall(string deviceId, string functionName, string arguments);

        bool IsRunning { get; set; }
        void Tick();
    }
}
