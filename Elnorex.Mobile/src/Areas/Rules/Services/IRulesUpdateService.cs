/*
 * A contract for creating, updating and deleting rule objects: schedules, sensor triggers, timers,
 * dosing recipes, manual tasks, sensor alerts and crop steering programs. It can also push
 * container settings and configuration to controllers. Most create methods return the Guid of the
 * new object, and most deletes take the response object together with its controller.
 */
using System;
using System.Threading.Tasks;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi.Models;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Device = Elnorex.Services.CloudApi.Models.Device;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;

namespace Elnorex.Mobile.Areas.Rules.Services
{
    public interface IRulesUpdateService
    {
        Task<Guid> CreateDeviceSchedule(DeviceSchedule schedule);
        /// <summary>
        /// bypassFirmwareCheck is passed through on both create and update of sensor triggers.
        /// </summary>
        Task<Guid> CreateDeviceSensorTrigger(DeviceSensorTrigger sensorTrigger, bool bypassFirmwareCheck);
        Task<Guid> CreateDeviceTimer(DeviceTimer timer);
        /// <summary>
        /// Takes an array of device ids, unlike most single-device members.
        /// </summary>
        Task<Guid> CreateDosingRecipe(DosingRecipe dosingRecipe, string[] particleDeviceId);
        /// <summary>
        /// Returns the full response rather than just a Guid.
        /// </summary>
        Task<ManualTaskResponse> CreateManualTask(ManualTask manualTask);
        Task<Guid> CreateSensorAlert(SensorAlert sensorAlert);
        Task DeleteDeviceSchedule(DeviceScheduleResponse schedule, Container controller);
        Task DeleteDeviceSensorTrigger(DeviceSensorTriggerResponse sensorTrigger, Container controller);
        Task DeleteDeviceTimer(DeviceTimerResponse timer, Container controller);
        Task DeleteDosingRecipe(DosingRecipeResponse dosingRecipe, Container controller);
        Task DeleteManualTask(ManualTaskResponse manualTask, Container controller);
        Task DeleteSensorAlert(SensorAlertResponse alert, Container controller);
        /// <summary>
        /// Identified by an int id, not a Guid, and run for the given duration on a single device.
        /// </summary>
        Task RunManualTask(int manualTaskId, TimeSpan duration, string particleDeviceId);
        /// <summary>
        /// updateControllerConfig defaults to true; pass false to save the settings without pushing
        /// them to the devices.
        /// </summary>
        Task UpdateContainerSettings(Guid id, ContainerSettings containerSettings, 
                                     string[] particleDeviceIds, bool updateControllerConfig = true);
        Task UpdateControllerConfig(string[] deviceIds);
        Task UpdateDevice(Guid id, Device device, string particleDeviceId);
        Task UpdateDeviceSchedule(Guid id, DeviceSchedule schedule);
        Task UpdateDeviceSensorTrigger(Guid id, DeviceSensorTrigger sensorTrigger, bool bypassFirmwareCheck);
        Task UpdateDeviceTimer(Guid id, DeviceTimer timer);
        Task UpdateDosingRecipe(Guid id, DosingRecipe dosingRecipe, string[] particleDeviceId);
        Task UpdateManualTask(Guid id, ManualTask manualTask, string particleDeviceId);
        /// <summary>
        /// updateController defaults to true, as with the container settings.
        /// </summary>
        Task UpdateSensor(Guid id, Sensor sensor, string particleDeviceId, bool updateController = true);
        Task UpdateSensorAlert(Guid id, SensorAlert alert);
        /// <summary>
        /// The crop steering members take request and response types and no controller argument.
        /// </summary>
        Task DeleteCropSteeringProgram(CropSteeringProgramResponse cropSteering);
        Task CreateCropSteeringProgram(CropSteeringProgramRequest cropSteering);
        Task UpdateCropSteeringProgram(Guid id, CropSteeringProgramRequest cropSteering);
    }
}
