/*
 * Wraps the cloud API calls that create, update and delete rules (schedules, timers, dosing
 * recipes, manual tasks, sensor triggers, sensor alerts and crop steering programs). Some of these
 * calls also tell controllers to reload their configuration. Where a method both writes to the
 * cloud and refreshes controllers, the cloud write is awaited first, so a failing write throws
 * before any controller is contacted. Delete methods that receive a Container then remove the
 * matching entry from its in-memory lists. A failed controller refresh is not thrown; it is
 * broadcast through MessagingCenter as "ControllerUpdateFailed".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Device = Elnorex.Services.CloudApi.Models.Device;

namespace Elnorex.Mobile.Areas.Rules.Services
{
    internal class RulesUpdateService : IRulesUpdateService
    {
        /// <summary>
        /// Carries every cloud write in this class; _controllerService below is used only to send
        /// the "updateConfig" function call.
        /// </summary>
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IControllerService _controllerService;

        public RulesUpdateService(ICloudApiClient cloudApiClient, IControllerService controllerService)
        {
            _cloudApiClient = cloudApiClient;
            _controllerService = controllerService;
        }

        public async Task<Guid> CreateDeviceSchedule(DeviceSchedule schedule)
        {
            return (await _cloudApiClient.PostDeviceSchedule(schedule)).Id;
        }

        public async Task<Guid> CreateDeviceTimer(DeviceTimer timer)
        {
            return (await _cloudApiClient.PostDeviceTimer(timer)).Id;
        }

        /// <summary>
        /// The recipe is posted first and the controllers in particleDeviceIds are then told to
        /// reload. The posted Id is returned even when that reload fails, because
        /// UpdateControllerConfig reports failures by message instead of throwing.
        /// </summary>
        public async Task<Guid> CreateDosingRecipe(DosingRecipe dosingRecipe, string[] particleDeviceIds)
        {
            var response = await _cloudApiClient.PostDosingRecipe(dosingRecipe);
            await UpdateControllerConfig(particleDeviceIds);
            return response.Id;
        }
        
        public async Task<ManualTaskResponse> CreateManualTask(ManualTask manualTask)
        {
            return await _cloudApiClient.PostManualTask(manualTask);
        }

        /// <summary>
        /// bypassFirmwareCheck is passed unchanged to the API client; the same applies to
        /// UpdateDeviceSensorTrigger.
        /// </summary>
        public async Task<Guid> CreateDeviceSensorTrigger(DeviceSensorTrigger sensorTrigger, bool bypassFirmwareCheck = false)
        {
            return (await _cloudApiClient.PostDeviceSensorTrigger(sensorTrigger, bypassFirmwareCheck)).Id;
        }

        public async Task<Guid> CreateSensorAlert(SensorAlert sensorAlert)
        {
            return (await _cloudApiClient.PostSensorAlert(sensorAlert)).Id;
        }

        public async Task DeleteDeviceSchedule(DeviceScheduleResponse schedule, Container controller)
        {
            await _cloudApiClient.DeleteDeviceSchedule(schedule.Id);
            // The local list changes only after the server delete has returned without throwing,
            // so a failed call leaves it untouched. A null Schedules list skips the removal.
            controller.Schedules?.Remove(controller.Schedules.FirstOrDefault(r => r.Id == schedule.Id));
        }

        public async Task DeleteDeviceSensorTrigger(DeviceSensorTriggerResponse sensorTrigger, Container controller)
        {
            await _cloudApiClient.DeleteDeviceSensorTrigger(sensorTrigger.Id);
            controller.SensorTriggers?.Remove(controller.SensorTriggers.FirstOrDefault(r => r.Id == sensorTrigger.Id));
        }

        public async Task DeleteDeviceTimer(DeviceTimerResponse timer, Container controller)
        {
            await _cloudApiClient.DeleteDeviceTimer(timer.Id);
            controller.Timers?.Remove(controller.Timers.FirstOrDefault(r => r.Id == timer.Id));
        }

        public async Task DeleteDosingRecipe(DosingRecipeResponse dosingRecipe, Container controller)
        {
            await _cloudApiClient.DeleteDosingRecipe(dosingRecipe.Id);
            // Unlike the other deletes, this one refreshes every device of the controller (from
            // GetDeviceIds) before the recipe is dropped from the local list.
            await UpdateControllerConfig(controller.GetDeviceIds());
            controller.DosingRecipes?.Remove(controller.DosingRecipes.FirstOrDefault(r => r.Id == dosingRecipe.Id));
        }
        public async Task DeleteManualTask(ManualTaskResponse manualTask, Container controller)
        {
            await _cloudApiClient.DeleteManualTask(manualTask.Id);
            controller.ManualTasks?.Remove(controller.ManualTasks.FirstOrDefault(r => r.Id == manualTask.Id));
        }

        public async Task DeleteSensorAlert(SensorAlertResponse alert, Container controller)
        {
            await _cloudApiClient.DeleteSensorAlert(alert.Id);
            // Alerts are stored per sensor inside each module, so the code searches every module's
            // sensors for the first one that owns the alert Id. If none matches, alerts is null
            // and nothing is removed.
            var alerts = controller.Modules.SelectMany(z => z.Sensors).FirstOrDefault(d => d.Alerts.Any(a => a.Id == alert.Id))?.Alerts;
            alerts?.Remove(alerts.First(a => a.Id == alert.Id));
        }
        
        public async Task RunManualTask(int manualTaskId, TimeSpan duration, string particleDeviceId)
        {
            // Sends the controller function "startTask" with the argument "id,seconds". For
            // example, task 3 run for 1 min 30.7 s gives "3,90", because the int cast drops the
            // fractional seconds.
            await _cloudApiClient.PostControllerFunctionCall(particleDeviceId, "startTask", $"{manualTaskId},{(int)duration.TotalSeconds}");
        }

        /// <summary>
        /// When updateControllerConfig is false, only the settings are written and no controller is
        /// told to reload.
        /// </summary>
        public async Task UpdateContainerSettings(Guid id, ContainerSettings containerSettings, string[] particleDeviceIds, bool updateControllerConfig = true)
        {
            await _cloudApiClient.PutContainerSettings(id, containerSettings);
            if (updateControllerConfig)
            {
                await UpdateControllerConfig(particleDeviceIds);
            }
        }

        /// <summary>
        /// Sends "updateConfig" with a null argument to all given devices. Any exception is caught
        /// and turned into a MessagingCenter message whose sender type is IRulesUpdateService, so a
        /// subscriber must use that sender type and the "ControllerUpdateFailed" name to receive
        /// it.
        /// </summary>
        public async Task UpdateControllerConfig(string[] deviceIds)
        {
            try
            {
                await _controllerService.PostFunctionCall(deviceIds, "updateConfig", null);
            }
            catch (Exception)
            {
                MessagingCenter.Send<IRulesUpdateService>(this, "ControllerUpdateFailed");
            }
        }

        public async Task UpdateDevice(Guid id, Device device, string particleDeviceId)
        {
            await _cloudApiClient.PutDevice(id, device);
            // The single device Id is wrapped in a one-element array for UpdateControllerConfig.
            await UpdateControllerConfig(new[] { particleDeviceId });
        }

        public async Task UpdateDeviceSchedule(Guid id, DeviceSchedule schedule)
        {
            await _cloudApiClient.PutDeviceSchedule(id, schedule);
        }

        public async Task UpdateDeviceTimer(Guid id, DeviceTimer timer)
        {
            await _cloudApiClient.PutDeviceTimer(id, timer);
        }

        public async Task UpdateDosingRecipe(Guid id, DosingRecipe dosingRecipe, string[] particleDeviceId)
        {
            await _cloudApiClient.PutDosingRecipe(id, dosingRecipe);
            await UpdateControllerConfig(particleDeviceId);
        }
        
        public async Task UpdateManualTask(Guid id, ManualTask manualTask, string particleDeviceId)
        {
            await _cloudApiClient.PutManualTask(id, manualTask);
        }

        public async Task UpdateDeviceSensorTrigger(Guid id, DeviceSensorTrigger sensorTrigger, bool bypassFirmwareCheck = false)
        {
            await _cloudApiClient.PutDeviceSensorTrigger(id, sensorTrigger, bypassFirmwareCheck);
        }

        public async Task UpdateSensor(Guid id, Sensor sensor, string particleDeviceId, bool updateController = true)
        {
            // Like UpdateContainerSettings, this skips the controller reload when updateController
            // is false.
            await _cloudApiClient.PutSensor(id, sensor);
            if (updateController)
            {
                await UpdateControllerConfig(new[] { particleDeviceId });
            }
        }

        public async Task UpdateSensorAlert(Guid id, SensorAlert alert)
        {
            await _cloudApiClient.PutSensorAlert(id, alert);
        }

        /// <summary>
        /// The crop steering methods only touch the cloud: they change no local Container list and
        /// trigger no controller refresh.
        /// </summary>
        public async Task DeleteCropSteeringProgram(CropSteeringProgramResponse cropSteering)
        {
            await _cloudApiClient.DeleteCropSteeringProgram(cropSteering.Id);
        }

        public async Task CreateCropSteeringProgram(CropSteeringProgramRequest cropSteering)
        {
            await _cloudApiClient.PostCropSteeringProgram(cropSteering);
        }

        public async Task UpdateCropSteeringProgram(Guid id, CropSteeringProgramRequest cropSteering)
        {
            await _cloudApiClient.PutCropSteeringProgram(id, cropSteering);
        }
    }
}
