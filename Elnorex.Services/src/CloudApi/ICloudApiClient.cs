/*
 * Declares the asynchronous operations a caller uses against a remote API rooted at BaseUri. They
 * cover reading controllers, containers, sensors, charts and journals; creating, replacing and
 * deleting schedules, triggers, timers, recipes, rules, alerts and modules; and sign-in, password
 * reset and MFA. Every method returns a Task, and only GetControllerStatus and
 * GetControllerVariable accept a CancellationToken. Stored records are addressed by Guid ids,
 * while device-level calls take string device ids or serial numbers. AccessToken and
 * ClientIdHeader are the only settable members, so they are the state a caller changes between
 * calls on one instance.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Api.Alerts;
using Elnorex.Models.Api.Rules;
using Elnorex.Models.Api.SchedulingAndManualTasks;
using Elnorex.Models.Api.Security;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Container = Elnorex.Services.CloudApi.Models.Container;
using UnitOfMeasure = Elnorex.Models.Operational.UnitOfMeasure;
using DayNightOption = Elnorex.Models.Operational.DayNightOption;
using LatestControllerDataPointSql = Elnorex.Models.Operational.LatestControllerDataPointSql;
using ModuleStatus = Elnorex.Models.Operational.ModuleStatus;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;
using Device = Elnorex.Services.CloudApi.Models.Device;
using PasswordReset = Elnorex.Services.CloudApi.Models.PasswordReset;
using PasswordResetRequest = Elnorex.Services.CloudApi.Models.PasswordResetRequest;
using CustomerRegistration = Elnorex.Services.CloudApi.Models.CustomerRegistration;
using ShotConfiguration = Elnorex.Services.CloudApi.Models.ShotConfiguration;

namespace Elnorex.Services.CloudApi
{
    public interface ICloudApiClient
    {
        Uri BaseUri { get; }

        /// <summary>
        /// GetToken returns a Token object, not a string, and nothing in this contract links it to
        /// this property, so the link between signing in and this value is made outside the
        /// interface.
        /// </summary>
        string AccessToken { get; set; }
        string ClientIdHeader { get; set; }

        Task DeleteController(Guid id);

        Task DeleteDeviceSchedule(Guid id);

        Task DeleteDeviceSensorTrigger(Guid id);

        Task DeleteDeviceTimer(Guid id);

        Task DeleteDosingRecipe(Guid id);

        Task DeleteJournalImage(Guid id);

        Task DeleteJournalNote(Guid id);

        Task DeleteLinkedModule(string serialNumber);

        Task DeleteManualTask(Guid id);

        Task DeleteModule(Guid id);

        Task DeleteModuleGroup(Guid id);

        Task DeleteMotorControl(Guid id);

        /// <summary>
        /// Unlike every other delete, this takes no argument, so its target is not named by the
        /// caller.
        /// </summary>
        Task DeleteNestAccessToken();

        Task DeleteNestCameraSchedule(Guid id);

        Task DeleteRuleGroup(Guid id);

        Task DeleteSensorAlert(Guid id);

        /// <summary>
        /// This overload names its Guid sensorId, while the six-argument overload below names it
        /// controllerId; because both are Guids, adding the unit arguments changes which kind of id
        /// the call expects without any compile error.
        /// </summary>
        Task<IEnumerable<ChartDataPoint>> GetChartDataPoints(Guid sensorId, int duration);

        /// <summary>
        /// Has the same shape as the controller overload of GetChartDataPoints, with units in temp,
        /// TDS, VPD, light order; only the distinct method name keeps a sensor id from binding to
        /// that overload.
        /// </summary>
        Task<IEnumerable<ChartDataPoint>> GetChartDataPointsForSensor(Guid sensorId, int duration, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure);

        Task<IEnumerable<ChartDataPoint>> GetChartDataPoints(Guid controllerId, int duration, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure);

        Task<Container> GetContainer(Guid id);

        /// <summary>
        /// The GetContainer overloads differ only in where the bool sits: GetContainer(true, id)
        /// binds to ensureSuccess and GetContainer(id, true) binds to enableCaching, so argument
        /// order alone picks the meaning.
        /// </summary>
        Task<Container> GetContainer(bool ensureSuccess, Guid id);

        Task<Container> GetContainer(Guid id, bool enableCaching);

        /// <summary>
        /// The result is declared nullable, so callers must handle a missing value.
        /// </summary>
        Task<ControllerFirmwareOptions?> GetControllerFirmwareOptions(Guid id);

        Task<IEnumerable<ControllerResponse>> GetControllers();

        Task<IEnumerable<ControllerResponse>> GetControllers(bool ensureSuccess);

        /// <summary>
        /// The token defaults to none, so existing calls without one can't be cancelled.
        /// </summary>
        Task<ControllerStatus> GetControllerStatus(string deviceId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The where T : class constraint rules out value types, so T can't be a numeric or other
        /// struct type.
        /// </summary>
        Task<T> GetControllerVariable<T>(string deviceId, Container container, string variableName, CancellationToken cancellationToken = default(CancellationToken)) where T : class;

        /// <summary>
        /// The controller form takes version as int, but the module form takes a byte, so module
        /// versions are limited to 0 through 255 at the call site.
        /// </summary>
        Task<byte[]> GetFlatBuffersControllerBytes(string deviceId, int version);

        Task<byte[]> GetFlatBuffersModuleBytes(string serialNumber, string deviceId, byte version);

        Task<IEnumerable<FormattedDataPoints>> GetFormattedDataPoints(string deviceId, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure);

        Task<string> GetIsAuthorized();

        Task<string> GetIsAuthorized(bool ensureSuccess);

        Task<IEnumerable<JournalDataPoint>> GetJournalDataPoints(Guid controllerId, int startDateId, int endDateId);

        Task<IEnumerable<JournalDataPointHourly>> GetJournalDataPointHourlies(Guid sensorId, int dateId, DayNightOption dayNightOption);

        Task<IEnumerable<JournalImageResponse>> GetJournalImages(Guid controllerId, int dateId);

        Task<JournalImageResponse> GetJournalParticleImage(Guid cameraId);

        Task<IEnumerable<LatestControllerDataPointSql>> GetLatestControllerDataPoints(Guid controllerId, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure);

        Task<IEnumerable<ModuleStatus>> GetModuleStatuses(Guid controllerId);

        Task<string> GetNestAuthorizationUrl();

        Task<NestCamerasResult> GetNestCameras();

        Task<ParticleContainer> GetParticleContainer(string deviceId);

        Task<ProductInventoryResponse> GetProductInventory(string serialNumber);

        /// <summary>
        /// Here light comes before VPD, unlike GetChartDataPoints, GetLatestControllerDataPoints
        /// and GetSensorReadingSummaries. All four are UnitOfMeasure, so passing them in the other
        /// order compiles and silently swaps the units.
        /// </summary>
        Task<IEnumerable<OrgDashboardController>> GetOrgDashboardReadings(UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, SensorTypeFilter? sensorTypeFilter, bool groupByType);

        Task<ParticleModule> GetParticleModule(string serialNumber);

        Task<ParticleModuleGroup> GetParticleModuleGroup(string serialNumber);

        Task<IEnumerable<ProductTypeDetails>> GetProductTypes();

        Task<IEnumerable<SensorReadingSummary>> GetSensorReadingSummaries(Guid moduleId, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure);

        /// <summary>
        /// Uses the same temp, TDS, light, VPD order as GetOrgDashboardReadings and Calibrate.
        /// </summary>
        Task<SensorTriggerOptions> GetSensorTriggerOptions(DeviceSensorTrigger sensorTrigger, bool supportsMotorControlPositioning, bool supportsAdaptiveLightDimming, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure);

        Task<Token> GetToken(string username, string password);

        Task<IEnumerable<string>> GetUnregisteredModules(IEnumerable<string> serialNumbers);

        /// <summary>
        /// All arguments travel as one string, so any multiple values must already be encoded into
        /// it by the caller.
        /// </summary>
        Task PostControllerFunctionCall(string deviceId, string functionName, string arguments);

        Task Calibrate(Guid sensorId, CalibrationType calibrationType, CalibrationStep calibrationStep, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, decimal value);

        Task PutControllerFirmware(string deviceId, string productIdOrSlug, string firmwareVersion);

        Task PostCustomer(CustomerRegistration customerRegistration);

        /// <summary>
        /// Several Post methods return a response object, while the matching Put methods return a
        /// bare Task. A caller that needs the stored record after an update has to fetch it
        /// separately.
        /// </summary>
        Task<DeviceScheduleResponse> PostDeviceSchedule(DeviceSchedule deviceSchedule);

        /// <summary>
        /// bypassFirmwareCheck has no default here or in PutDeviceSensorTrigger, so every caller
        /// must state it explicitly.
        /// </summary>
        Task<DeviceSensorTriggerResponse> PostDeviceSensorTrigger(DeviceSensorTrigger deviceSensorTrigger, bool bypassFirmwareCheck);

        Task<DeviceTimerResponse> PostDeviceTimer(DeviceTimer deviceTimer);

        Task<DosingRecipeResponse> PostDosingRecipe(DosingRecipe dosingRecipe);

        Task<JournalImageResponse> PostJournalImage(JournalImage journalImage);

        Task<JournalNoteResponse> PostJournalNote(JournalNote journalNote);

        Task PutJournalNote(Guid id, JournalNote journalNote);

        Task PostLinkedModule(LinkedModule linkedModule);

        Task<ManualTaskResponse> PostManualTask(ManualTask manualTask);

        Task<ModuleGroupResponse> PostModuleGroup(ModuleGroup moduleGroup);

        Task<MotorControlResponse> PostMotorControl(MotorControl motorControl);

        Task PostNestAuthorizationCode(string authorizationCode);

        Task<NestCameraScheduleResponse> PostNestCameraSchedule(NestCameraSchedule nestCameraSchedule);

        Task PostPasswordReset(PasswordReset passwordReset);

        Task PostPasswordResetRequest(PasswordResetRequest passwordResetRequest);

        Task PostAccountDeleteRequest(AccountDeleteRequest accountDeleteRequest);

        Task PostProductInventory(ProductInventory productInventory);

        Task PostProductRegistration(ProductRegistration productRegistration);

        Task<RuleGroupResponse> PostRuleGroup(RuleGroup ruleGroup);

        Task<RuleGroupResponse> PostRuleGroupDuplication(RuleGroupDuplication ruleGroupDuplication);

        Task<SensorAlertResponse> PostSensorAlert(SensorAlert sensorAlert);

        Task PutContainerSettings(Guid id, ContainerSettings containerSettings);

        Task PutDevice(Guid id, Device device);

        Task PutDeviceSchedule(Guid id, DeviceSchedule deviceSchedule);

        Task PutDeviceSensorTrigger(Guid id, DeviceSensorTrigger deviceSensorTrigger, bool bypassFirmwareCheck);

        Task PutDeviceTimer(Guid id, DeviceTimer deviceTimer);

        Task PutDosingRecipe(Guid id, DosingRecipe dosingRecipe);

        Task PutManualTask(Guid id, ManualTask manualTask);

        Task PutModule(Guid id, Module module);

        Task PutModuleGroup(Guid id, ModuleGroup moduleGroup);

        /// <summary>
        /// The group is addressed by Guid, but its members are given as serial numbers.
        /// </summary>
        Task PutModuleGroupMembers(Guid id, IEnumerable<string> serialNumbers);

        Task PutMotorControl(Guid id, MotorControl motorControl);

        Task PutNestCameraSchedule(Guid id, NestCameraSchedule nestCameraSchedule);

        Task PutProductInventory(string serialNumber, ProductInventory productInventory);

        Task PutRuleGroup(Guid id, RuleGroup ruleGroup);

        Task PutSensor(Guid id, Sensor sensor);

        Task PutSensorAlert(Guid id, SensorAlert sensorAlert);

        Task<IEnumerable<OrganizationItem>> GetOrganizations();

        Task<IEnumerable<CustomerResponse>> GetCustomers();

        Task<CustomerResponse> GetMyCustomer();

        Task<string> GetMyCustomerJson(string orgId);

        Task<IEnumerable<CropSteeringProgramResponse>> GetCropSteeringPrograms(Guid ruleGroupId);

        Task<ShotConfiguration> GetShotConfiguration(CropSteeringProgramRequest request);

        Task DeleteCropSteeringProgram(Guid id);

        Task PutCropSteeringProgram(Guid id, CropSteeringProgramRequest request);

        Task PostCropSteeringProgram(CropSteeringProgramRequest request);

        /// <summary>
        /// Returns a bare Task with no value, so any verdict reaches the caller only as completion
        /// or an exception.
        /// </summary>
        Task GetCropSteeringProgramValidation(CropSteeringProgramRequest request);

        Task<IEnumerable<RoomPageItemResponse>> GetRooms(Guid? orgId);

        Task<TwoFactorOptionsResponse> ListMFAProviders(string username);

        /// <summary>
        /// All three MFA calls take the same username, and the provider string sent here is passed
        /// again to VerifyMFACode with the code, so the caller must carry both values between
        /// calls.
        /// </summary>
        Task SendMFACode(string username, string provider);

        Task<VerifyMFAResponse> VerifyMFACode(string username, string provider, string code);
    }
}
