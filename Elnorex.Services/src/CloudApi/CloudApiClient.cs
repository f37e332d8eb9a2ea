/*
 * Wraps the cloud REST API in one typed client. Each public method builds a relative path and
 * query string, then hands it to the inherited Delete, GetResponse, Post or Put helpers, which
 * send the request and give back a deserialized result. Only one process-wide client exists; the
 * first call to Instance fixes its base URI, token, timeout and optional sensor reading converter.
 * When a converter is set, many create, update and container calls append the user's
 * unit-of-measure choices, built by the private getUnitOfMeasureQueryString pair. Container reads
 * can also go through a short-lived static cache guarded by a semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Models.Api;
using Elnorex.Models.Api.Security;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.WebServices;
using Newtonsoft.Json;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Sensor = Elnorex.Services.CloudApi.Models.Sensor;
using Device = Elnorex.Services.CloudApi.Models.Device;
using PasswordReset = Elnorex.Services.CloudApi.Models.PasswordReset;
using PasswordResetRequest = Elnorex.Services.CloudApi.Models.PasswordResetRequest;
using CustomerRegistration = Elnorex.Services.CloudApi.Models.CustomerRegistration;
using ShotConfiguration = Elnorex.Services.CloudApi.Models.ShotConfiguration;
using DeviceSchedule = Elnorex.Models.Api.DeviceSchedule;
using DeviceSensorTrigger = Elnorex.Models.Api.DeviceSensorTrigger;
using DeviceTimer = Elnorex.Models.Api.DeviceTimer;
using ProductInventory = Elnorex.Models.Api.ProductInventory;
using RuleGroup = Elnorex.Models.Api.RuleGroup;
using SensorAlert = Elnorex.Models.Api.SensorAlert;
using DosingRecipe = Elnorex.Models.Api.DosingRecipe;
using ManualTask = Elnorex.Models.Api.ManualTask;
using Module = Elnorex.Models.Api.Module;
using ModuleGroup = Elnorex.Models.Api.ModuleGroup;
using MotorControl = Elnorex.Models.Api.MotorControl;
using NestCameraSchedule = Elnorex.Models.Api.NestCameraSchedule;
using JournalNote = Elnorex.Services.CloudApi.Models.JournalNote;
using JournalImage = Elnorex.Services.CloudApi.Models.JournalImage;

namespace Elnorex.Services.CloudApi
{
    /// <summary>
    /// Implements ICloudApiClient on top of WebServiceClient. The constructor is private, so
    /// Instance is the only way to obtain a client.
    /// </summary>
    public class CloudApiClient : WebServiceClient, ICloudApiClient
    {
        /// <summary>
        /// Optional source of the user's preferred units. When it is null,
        /// getUnitOfMeasureQueryString returns null and every method that would add unit parameters
        /// sends its plain URL instead.
        /// </summary>
        private readonly ISensorReadingConverter _sensorReadingConverter;
        /// <summary>
        /// Container cache keyed by container id; the value pairs the fetched container with the
        /// local time it was fetched. Entries are only overwritten, never removed. The field is
        /// static, so it is shared by everything in the process, and it is only touched while
        /// _semaphoreSlim is held.
        /// </summary>
        private static readonly IDictionary<Guid, KeyValuePair<Container, DateTime>> _containerCache = new Dictionary<Guid, KeyValuePair<Container, DateTime>>();
        /// <summary>
        /// Initial and maximum count of 1 lets only one cached container lookup run at a time,
        /// including its network wait. A semaphore is used because a C# lock block cannot contain
        /// an await.
        /// </summary>
        private static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The single shared client, created lazily by Instance.
        /// </summary>
        private static CloudApiClient _client;
        /// <summary>
        /// Monitor object for the double-checked creation in Instance.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// The converter defaults to null, which turns off unit-of-measure query strings. The other
        /// three arguments go straight to the base client.
        /// </summary>
        private CloudApiClient(Uri baseUri, string apiToken, int timeout, ISensorReadingConverter sensorReadingConverter = null)
            : base(baseUri, apiToken, timeout)
        {
            _sensorReadingConverter = sensorReadingConverter;
        }

        /// <summary>
        /// Reads and replaces the inherited Authorization value, so a token obtained later, for
        /// example from GetToken, can be applied to this shared client.
        /// </summary>
        public string AccessToken { get => Authorization; set => Authorization = value; }

        /// <summary>
        /// Only the first call's arguments are used. Every later call returns the same client and
        /// ignores what it is given. For example, a second call with a different baseUri or a
        /// converter still talks to the first URI and keeps the first converter, or none. The
        /// timeout defaults to 10000 when omitted.
        /// </summary>
        public static CloudApiClient Instance(Uri baseUri, string apiToken, int timeout = 10000, ISensorReadingConverter sensorReadingConverter = null)
        {
            // Unlocked check so that, once the client exists, callers never contend for the lock.
            if (_client == null)
            {
                lock (_lock)
                {
                    // Checked again inside the lock because another thread may have created the
                    // client between the first check and taking the lock. Without this check, two
                    // clients could be built.
                    if (_client == null)
                    {
                        _client = new CloudApiClient(baseUri, apiToken, timeout, sensorReadingConverter);
                    }
                }
            }

            return _client;
        }

        #region DELETE API Calls

        /// <summary>
        /// Each delete method sends DELETE to its resource path with the id in Guid's default
        /// hyphenated form and returns nothing to the caller.
        /// </summary>
        public async Task DeleteController(Guid id)
        {
            await Delete($"/api/Containers/{id}");
        }

        public async Task DeleteDeviceSchedule(Guid id)
        {
            await Delete($"/api/DeviceSchedules/{id}");
        }

        public async Task DeleteDeviceSensorTrigger(Guid id)
        {
            await Delete($"/api/DeviceSensorTriggers/{id}");
        }

        public async Task DeleteDeviceTimer(Guid id)
        {
            await Delete($"/api/DeviceTimers/{id}");
        }

        public async Task DeleteDosingRecipe(Guid id)
        {
            await Delete($"/api/DosingRecipes/{id}");
        }

        public async Task DeleteJournalImage(Guid id)
        {
            await Delete($"/api/JournalImages/{id}");
        }

        public async Task DeleteJournalNote(Guid id)
        {
            await Delete($"/api/JournalNotes/{id}");
        }

        /// <summary>
        /// Linked modules are addressed by serial number rather than a Guid. The string is placed
        /// in the path as given.
        /// </summary>
        public async Task DeleteLinkedModule(string serialNumber)
        {
            await Delete($"/api/LinkedModules/{serialNumber}");
        }

        public async Task DeleteManualTask(Guid id)
        {
            await Delete($"/api/ManualTasks/{id}");
        }

        public async Task DeleteModule(Guid id)
        {
            await Delete($"/api/Modules/{id}");
        }

        public async Task DeleteModuleGroup(Guid id)
        {
            await Delete($"/api/ModuleGroups/{id}");
        }

        public async Task DeleteMotorControl(Guid id)
        {
            await Delete($"/api/MotorControls/{id}");
        }

        /// <summary>
        /// Takes no id: the path names the single Nest token collection for the signed-in account.
        /// </summary>
        public async Task DeleteNestAccessToken()
        {
            await Delete("/api/NestAccessTokens");
        }

        public async Task DeleteNestCameraSchedule(Guid id)
        {
            await Delete($"/api/NestCameraSchedules/{id}");
        }

        public async Task DeleteRuleGroup(Guid id)
        {
            await Delete($"/api/RuleGroups/{id}");
        }

        public async Task DeleteSensorAlert(Guid id)
        {
            await Delete($"/api/SensorAlerts/{id}");
        }

        #endregion

        #region GET API Calls

        /// <summary>
        /// Sends only the sensor and duration, with no unit parameters, so the server chooses the
        /// units.
        /// </summary>
        public async Task<IEnumerable<ChartDataPoint>> GetChartDataPoints(Guid sensorId, int duration)
        {
            return await GetResponse<IEnumerable<ChartDataPoint>>($"/api/ChartDataPoints?sensorId={sensorId}&duration={duration}");
        }
        
        /// <summary>
        /// Needs its own name because its parameter types match the controllerId overload below
        /// exactly, and C# overloads cannot differ by parameter names alone. This version filters
        /// by sensorId instead.
        /// </summary>
        public async Task<IEnumerable<ChartDataPoint>> GetChartDataPointsForSensor(Guid sensorId, int duration, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure)
        {
            return await GetResponse<IEnumerable<ChartDataPoint>>($"/api/ChartDataPoints?sensorId={sensorId}&duration={duration}&tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}&vpdUnitOfMeasure={vpdUnitOfMeasure}&lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}");
        }

        public async Task<IEnumerable<ChartDataPoint>> GetChartDataPoints(Guid controllerId, int duration, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure)
        {
            return await GetResponse<IEnumerable<ChartDataPoint>>($"/api/ChartDataPoints?controllerId={controllerId}&duration={duration}&tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}&vpdUnitOfMeasure={vpdUnitOfMeasure}&lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}");
        }

        /// <summary>
        /// Uncached read that passes false for ensureSuccess.
        /// </summary>
        public async Task<Container> GetContainer(Guid id)
        {
            return await GetContainer(false, id);
        }

        public async Task<Container> GetContainer(bool ensureSuccess, Guid id)
        {
            // The path already carries a '?' with one parameter, so unit parameters are joined
            // with '&'. For example, with Celsius temperature only, the URL ends in
            // "?enableControllerLevelRules=true&tempUnitOfMeasure=Celsius".
            var url = $"/api/Containers/{id}/?enableControllerLevelRules=true";
            var uomQueryString = getUnitOfMeasureQueryString();
            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url += $"&{uomQueryString}";
            }

            return await GetResponse<Container>(url, ensureSuccess: ensureSuccess);
        }

        /// <summary>
        /// When enableCaching is false this is just GetContainer(id). Otherwise the lookup goes
        /// through the shared cache under the semaphore.
        /// </summary>
        public async Task<Container> GetContainer(Guid id, bool enableCaching)
        {
            if (!enableCaching)
            {
                return await GetContainer(id);
            }

            await _semaphoreSlim.WaitAsync();
            try
            {
                // An entry counts as fresh while its fetch time is later than ten seconds before
                // now. For example, an entry stored at 12:00:00 is returned at 12:00:05, because
                // the cutoff is 11:59:55. At 12:00:11 the cutoff is 12:00:01, so the container is
                // fetched again.
                if (_containerCache.TryGetValue(id, out var entry) && entry.Value > DateTime.Now.AddSeconds(-10))
                {
                    return entry.Key;
                }

                // Fetched while still holding the semaphore, so concurrent callers for any id wait
                // instead of issuing duplicate requests. If the fetch throws, nothing is stored
                // and the finally block still releases the semaphore.
                var container = await GetContainer(id);
                _containerCache[id] = new KeyValuePair<Container, DateTime>(container, DateTime.Now);

                return container;
            }
            finally
            {
                // Releasing in finally keeps the count from staying at zero after an exception. If
                // it stayed at zero, every later cached lookup would wait forever.
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Reads the raw response text and deserializes it here rather than through
        /// GetResponse&lt;T&gt;. Any exception, whether from the request or from the JSON, yields
        /// null, the same value a missing result gives.
        /// </summary>
        public async Task<ControllerFirmwareOptions?> GetControllerFirmwareOptions(Guid id)
        {
            try
            {
                return JsonConvert.DeserializeObject<ControllerFirmwareOptions?>(await GetResponse($"/api/Containers/{id}/FirmwareOptions/", default(CancellationToken), 0, true));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Shorthand that passes false for ensureSuccess.
        /// </summary>
        public async Task<IEnumerable<ControllerResponse>> GetControllers()
        {
            return await GetControllers(false);
        }

        public async Task<IEnumerable<ControllerResponse>> GetControllers(bool ensureSuccess)
        {
            return await GetResponse<IEnumerable<ControllerResponse>>($"/api/Controllers", ensureSuccess: ensureSuccess);
        }

        /// <summary>
        /// The only plain GET here that forwards a cancellation token. The device id goes into the
        /// query as given.
        /// </summary>
        public async Task<ControllerStatus> GetControllerStatus(string deviceId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await GetResponse<ControllerStatus>($"/api/ControllerStatuses/?deviceId={deviceId}", cancellationToken: cancellationToken);
        }
        
        public async Task<IEnumerable<FormattedDataPoints>> GetFormattedDataPoints(string deviceId, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure)
        {
            return await GetResponse<IEnumerable<FormattedDataPoints>>($"/api/FormattedDataPoints/?deviceId={deviceId}&tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}");
        }

        /// <summary>
        /// The URL is joined by plain concatenation, so deviceId and variableName are sent
        /// unescaped. Fetching and typing the value are left to GetVariableResponse, which also
        /// receives the container.
        /// </summary>
        public async Task<T> GetControllerVariable<T>(string deviceId, Container container, string variableName, CancellationToken cancellationToken = default(CancellationToken)) where T : class
        {
            var url = "/api/ControllerVariables/?deviceId=" + deviceId + "&variableName=" + variableName;
            return await GetVariableResponse<T>(deviceId, container, url, cancellationToken: cancellationToken);
        }
        
        public async Task<byte[]> GetFlatBuffersControllerBytes(string deviceId, int version)
        {
            // The version parameter is sent only when it is above 1. For example, version 3 gives
            // "?version=3&disableIpAddressCapture=true", while 1, 0 or a negative value gives just
            // "?disableIpAddressCapture=true".
            var url = version > 1 ?
                $"/api/FlatBuffersControllers/{deviceId}/?version={version}&disableIpAddressCapture=true" :
                $"/api/FlatBuffersControllers/{deviceId}/?disableIpAddressCapture=true";

            return await GetResponseBytes(url);
        }

        /// <summary>
        /// Unlike the controller variant, the version is always included, even when it is 1.
        /// </summary>
        public async Task<byte[]> GetFlatBuffersModuleBytes(string serialNumber, string deviceId, byte version)
        {
            return await GetResponseBytes($"/api/FlatBuffersModules/{serialNumber}/?deviceId={deviceId}&version={version}");
        }

        public async Task<string> GetIsAuthorized()
        {
            return await GetIsAuthorized(false);
        }

        public async Task<string> GetIsAuthorized(bool ensureSuccess)
        {
            return await GetResponse<string>($"/api/IsAuthorized", ensureSuccess: ensureSuccess);
        }
        
        /// <summary>
        /// The start and end date ids are integer keys passed straight through, and the server
        /// defines their format.
        /// </summary>
        public async Task<IEnumerable<JournalDataPoint>> GetJournalDataPoints(Guid controllerId, int startDateId, int endDateId)
        {
            return await GetResponse<IEnumerable<JournalDataPoint>>($"/api/JournalDataPoints?controllerId={controllerId}&startDateId={startDateId}&endDateId={endDateId}");
        }
        
        public async Task<IEnumerable<JournalDataPointHourly>> GetJournalDataPointHourlies(Guid sensorId, int dateId, DayNightOption dayNightOption)
        {
            return await GetResponse<IEnumerable<JournalDataPointHourly>>($"/api/JournalDataPointHourlies?sensorId={sensorId}&dateId={dateId}&dayNightOption={dayNightOption}");
        }
        
        public async Task<IEnumerable<JournalImageResponse>> GetJournalImages(Guid controllerId, int dateId)
        {
            // Passes a timeout of 60000, six times the 10000 that Instance uses when none is
            // given, for this image listing.
            return await GetResponse<IEnumerable<JournalImageResponse>>($"/api/JournalImages?controllerId={controllerId}&dateId={dateId}", timeout: 60000);
        }

        public async Task<JournalImageResponse> GetJournalParticleImage(Guid cameraId)
        {
            return await GetResponse<JournalImageResponse>($"/api/JournalParticleImages?cameraId={cameraId}");
        }
        
        public async Task<IEnumerable<LatestControllerDataPointSql>> GetLatestControllerDataPoints(Guid controllerId, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure)
        {
            return await GetResponse<IEnumerable<LatestControllerDataPointSql>>($"/api/LatestControllerDataPoints?controllerId={controllerId}&tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}&vpdUnitOfMeasure={vpdUnitOfMeasure}&lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}");
        }

        public async Task<IEnumerable<ModuleStatus>> GetModuleStatuses(Guid controllerId)
        {
            return await GetResponse<IEnumerable<ModuleStatus>>($"/api/ModuleStatuses?controllerId={controllerId}");
        }
        
        public async Task<string> GetNestAuthorizationUrl()
        {
            return await GetResponse<string>($"/api/NestAuthorizationUrl");
        }
        
        public async Task<NestCamerasResult> GetNestCameras()
        {
            return await GetResponse<NestCamerasResult>($"/api/NestCameras");
        }

        public async Task<ProductInventoryResponse> GetProductInventory(string serialNumber)
        {
            return await GetResponse<ProductInventoryResponse>($"/api/ProductInventories/?serialNumber={serialNumber}");
        }

        /// <summary>
        /// Every unit parameter has a default, so callers may omit them. A null sensorTypeFilter is
        /// written as an empty value ("sensorTypeFilter=") rather than being left out.
        /// </summary>
        public async Task<IEnumerable<OrgDashboardController>> GetOrgDashboardReadings(
            UnitOfMeasure tempUnitOfMeasure = UnitOfMeasure.Fahrenheit,
            UnitOfMeasure tdsUnitOfMeasure = UnitOfMeasure.Imperial,
            UnitOfMeasure lightLevelUnitOfMeasure = UnitOfMeasure.FootCandles,
            UnitOfMeasure vpdUnitOfMeasure = UnitOfMeasure.KPa,
            SensorTypeFilter? sensorTypeFilter = null,
            bool groupByType = false)
        {
            return await GetResponse<IEnumerable<OrgDashboardController>>($"/api/OrgDashboardReadings?tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}&lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}&vpdUnitOfMeasure={vpdUnitOfMeasure}&sensorTypeFilter={sensorTypeFilter}&groupByType={groupByType}");
        }

        public async Task<ParticleContainer> GetParticleContainer(string deviceId)
        {
            return await GetResponse<ParticleContainer>($"/api/ParticleContainers/{deviceId}");
        }

        public async Task<ParticleModule> GetParticleModule(string serialNumber)
        {
            return await GetResponse<ParticleModule>($"/api/ParticleModules/{serialNumber}");
        }

        public async Task<ParticleModuleGroup> GetParticleModuleGroup(string serialNumber)
        {
            return await GetResponse<ParticleModuleGroup>($"/api/ParticleModulesGroups/{serialNumber}");
        }

        public async Task<IEnumerable<ProductTypeDetails>> GetProductTypes()
        {
            return await GetResponse<IEnumerable<ProductTypeDetails>>($"/api/ProductTypes");
        }
        
        public async Task<IEnumerable<SensorReadingSummary>> GetSensorReadingSummaries(Guid moduleId, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure)
        {
            // Always sends the literal text "controllerid=null" together with the module id, so
            // the summaries are selected by module.
            var url = $"/api/SensorReadingSummaries/?controllerid=null&moduleId={moduleId}&tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}&lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}&vpdUnitOfMeasure={vpdUnitOfMeasure}";
            return await GetResponse<IEnumerable<SensorReadingSummary>>(url);
        }

        /// <summary>
        /// Despite the Get name, this uses POST because the whole trigger is sent as the request
        /// body. The capability flags and units go in the query string.
        /// </summary>
        public async Task<SensorTriggerOptions> GetSensorTriggerOptions(DeviceSensorTrigger sensorTrigger, bool supportsMotorControlPositioning, bool supportsAdaptiveLightDimming, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure)
        {
            var url = $"/api/SensorTriggerOptions/?supportsMotorControlPositioning={supportsMotorControlPositioning}&supportsAdaptiveLightDimming={supportsAdaptiveLightDimming}&tempUnitOfMeasure={tempUnitOfMeasure}&tdsUnitOfMeasure={tdsUnitOfMeasure}&lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}&vpdUnitOfMeasure={vpdUnitOfMeasure}";
            return await Post<DeviceSensorTrigger, SensorTriggerOptions>(sensorTrigger, url);
        }

        /// <summary>
        /// Sends a form-style key/value body to "/token" using the OAuth password grant field names
        /// grant_type, username and password. It returns the issued Token.
        /// </summary>
        public async Task<Token> GetToken(string username, string password)
        {
            var body = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "password"),
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
            };

            return await Post<Token>(body, "/token");
        }

        public async Task<TwoFactorOptionsResponse> ListMFAProviders(string username)
        {
            var request =
                new TwoFactorProviderRequest()
                {
                    UserName = username,
                };

            return await Post<TwoFactorProviderRequest, TwoFactorOptionsResponse>(request, "/api/security/twofactor/providers");
        }

        /// <summary>
        /// Asks the server to send a code through the chosen provider. Nothing is returned.
        /// </summary>
        public async Task SendMFACode(string username, string provider)
        {
            var request =
                new MFACodeRequest()
                {
                    UserName = username,
                    Provider = provider,
                };

            await Post(request, "/api/security/twofactor/send");
        }

        public async Task<VerifyMFAResponse> VerifyMFACode(string username, string provider, string code)
        {
            var request =
                new TwoFactorRequest()
                {
                    UserName = username,
                    Provider = provider,
                    Code = code,
                };
            // Uses PUT and keeps the raw response message, because the outcome is judged from the
            // status code rather than from a deserialized body.
            var responseMessage = await Put(request, "/api/security/twofactor/verify");

            //all responses result in a message body so need to read it from the stream even 
            //if we don't use it.
            await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            var response =
                new VerifyMFAResponse()
                {
                    Success = false,
                    LockedOut = false,
                };

            // Any 2xx status gives Success true and LockedOut false. A 401 gives Success false and
            // LockedOut true. Any other failure, such as 400, leaves both false.
            if (responseMessage.IsSuccessStatusCode)
            {
                response.Success = true;
            }
            else
            {
                response.LockedOut = responseMessage.StatusCode == HttpStatusCode.Unauthorized;
            }

            return response;
        }

        /// <summary>
        /// The serial numbers are joined with commas and are not escaped. For example, ["A1","B2"]
        /// becomes "serialNumbers=A1,B2", and an empty sequence sends "serialNumbers=".
        /// </summary>
        public async Task<IEnumerable<string>> GetUnregisteredModules(IEnumerable<string> serialNumbers)
        {
            return await GetResponse<IEnumerable<string>>($"/api/UnregisteredModules/?serialNumbers={string.Join(",", serialNumbers)}");
        }
        
        #endregion

        #region POST API Calls

        public async Task PostControllerFunctionCall(string deviceId, string functionName, string arguments)
        {
            // Only the arguments value is escaped, so characters such as '&' or '=' inside it stay
            // within that single parameter. A null value leaves argumentsEscaped null, and
            // interpolation writes it as an empty value.
            var argumentsEscaped = arguments != null ? Uri.EscapeDataString(arguments) : null;

            var url = $"/api/ControllerFunctionCalls/?deviceId={deviceId}&functionName={functionName}&arguments={argumentsEscaped}";
            // The body is an empty key/value list because everything the call needs is in the
            // query string.
            await Post<object>(Array.Empty<KeyValuePair<string, string>>(), url);
        }

        public async Task Calibrate(Guid sensorId, CalibrationType calibrationType, CalibrationStep calibrationStep, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, decimal value)
        {
            // Enums are cast to int here, so they go as numbers (for example "calibrationStep=2"),
            // while the other methods send enum names. The value is formatted by decimal's default
            // string conversion.
            var functionUrl = $"/api/ControllerFunctionCalls/Calibrate?sensorId={sensorId.ToString()}&calibrationType={ (int)calibrationType}&calibrationStep={(int)calibrationStep}&value={value}&tempUnitOfMeasure={(int)tempUnitOfMeasure}&tdsUnitOfMeasure={(int)tdsUnitOfMeasure}&lightLevelUnitOfMeasure={(int)lightLevelUnitOfMeasure}&vpdUnitOfMeasure={(int)vpdUnitOfMeasure}";
            await Post<object>(Array.Empty<KeyValuePair<string, string>>(), functionUrl);
        }

        public async Task PutControllerFirmware(string deviceId, string productIdOrSlug, string firmwareVersion)
        {
            // Wraps the product and version in a request body and sends it with PUT to the
            // device's firmware path.
            var controllerFirmwareUpdateRequest = new ControllerFirmwareUpdateRequest { ProductIdOrSlug = productIdOrSlug, FirmwareVersion = firmwareVersion };
            await Put(controllerFirmwareUpdateRequest, $"/api/ControllerFirmware/{deviceId}");
        }

        public async Task PostCustomer(CustomerRegistration customerRegistration)
        {
            await Post(customerRegistration, "/api/Customers");
        }

        /// <summary>
        /// Creates use the bare collection path, so unit parameters start the query with '?'. For
        /// example "/api/DeviceSchedules?tempUnitOfMeasure=Fahrenheit". The same pattern repeats in
        /// the other create and update methods that add units.
        /// </summary>
        public async Task<DeviceScheduleResponse> PostDeviceSchedule(DeviceSchedule deviceSchedule)
        {
            var url = $"/api/DeviceSchedules";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            return await Post<DeviceSchedule, DeviceScheduleResponse>(deviceSchedule, url);
        }

        public async Task<DeviceSensorTriggerResponse> PostDeviceSensorTrigger(DeviceSensorTrigger deviceSensorTrigger, bool bypassFirmwareCheck)
        {
            var url = $"/api/DeviceSensorTriggers";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            // Writes the flag onto the caller's own object before sending it, so the caller sees
            // the changed BypassFirmwareCheck afterwards.
            deviceSensorTrigger.BypassFirmwareCheck = bypassFirmwareCheck;

            // Passes throwOnErrorResponse: true, unlike the other unit-aware posts, which use the
            // helper's default.
            return await Post<DeviceSensorTrigger, DeviceSensorTriggerResponse>(deviceSensorTrigger, url, throwOnErrorResponse: true);
        }

        public async Task<DeviceTimerResponse> PostDeviceTimer(DeviceTimer deviceTimer)
        {
            var url = $"/api/DeviceTimers";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            return await Post<DeviceTimer, DeviceTimerResponse>(deviceTimer, url);
        }

        public async Task<DosingRecipeResponse> PostDosingRecipe(DosingRecipe dosingRecipe)
        {
            var url = $"/api/DosingRecipes";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            return await Post<DosingRecipe, DosingRecipeResponse>(dosingRecipe, url);
        }

        public async Task<JournalImageResponse> PostJournalImage(JournalImage journalImage)
        {
            // Uses the same 60000 timeout as the image listing, for the upload.
            return await Post<JournalImage, JournalImageResponse>(journalImage, $"/api/JournalImages", timeout: 60000);
        }

        public async Task<JournalNoteResponse> PostJournalNote(JournalNote journalNote)
        {
            return await Post<JournalNote, JournalNoteResponse>(journalNote, $"/api/JournalNotes");
        }

        public async Task PutJournalNote(Guid id, JournalNote journalNote)
        {
            await Put(journalNote, $"/api/JournalNotes/{id}");
        }

        public async Task PostLinkedModule(LinkedModule linkedModule)
        {
            await Post(linkedModule, $"/api/LinkedModules");
        }

        public async Task<ManualTaskResponse> PostManualTask(ManualTask manualTask)
        {
            var url = $"/api/ManualTasks";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            return await Post<ManualTask, ManualTaskResponse>(manualTask, url);
        }

        public async Task<ModuleGroupResponse> PostModuleGroup(ModuleGroup moduleGroup)
        {
            return await Post<ModuleGroup, ModuleGroupResponse>(moduleGroup, $"/api/ModuleGroups");
        }

        public async Task<MotorControlResponse> PostMotorControl(MotorControl motorControl)
        {
            return await Post<MotorControl, MotorControlResponse>(motorControl, $"/api/MotorControls");
        }

        public async Task PostNestAuthorizationCode(string authorizationCode)
        {
            // A null code is turned into an empty string before escaping, so the request still
            // goes out with "authorizationCode=". The body is null, and the code travels only in
            // the query.
            await Post<string>((string)null, $"/api/NestAuthorizationCodes?authorizationCode={Uri.EscapeDataString(authorizationCode ?? "")}");
        }

        public async Task<NestCameraScheduleResponse> PostNestCameraSchedule(NestCameraSchedule nestCameraSchedule)
        {
            return await Post<NestCameraSchedule, NestCameraScheduleResponse>(nestCameraSchedule, $"/api/NestCameraSchedules");
        }

        public async Task PostPasswordReset(PasswordReset passwordReset)
        {
            await Post(passwordReset, $"/api/PasswordResets");
        }

        public async Task PostPasswordResetRequest(PasswordResetRequest passwordResetRequest)
        {
            await Post(passwordResetRequest, $"/api/PasswordResetRequests");
        }

        public async Task PostProductInventory(ProductInventory productInventory)
        {
            await Post(productInventory, $"/api/ProductInventories");
        }

        public async Task PostProductRegistration(ProductRegistration productRegistration)
        {
            await Post(productRegistration, $"/api/ProductRegistrations");
        }

        public async Task<RuleGroupResponse> PostRuleGroup(RuleGroup ruleGroup)
        {
            return await Post<RuleGroup, RuleGroupResponse>(ruleGroup, $"/api/RuleGroups");
        }

        /// <summary>
        /// Posts a duplication request and gets back the new rule group's response type, the same
        /// type PostRuleGroup returns.
        /// </summary>
        public async Task<RuleGroupResponse> PostRuleGroupDuplication(RuleGroupDuplication ruleGroupDuplication)
        {
            return await Post<RuleGroupDuplication, RuleGroupResponse>(ruleGroupDuplication, $"/api/RuleGroupDuplications");
        }

        public async Task<SensorAlertResponse> PostSensorAlert(SensorAlert sensorAlert)
        {
            var url = $"/api/SensorAlerts";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            return await Post<SensorAlert, SensorAlertResponse>(sensorAlert, url);
        }

        #endregion

        #region PUT API Calls

        /// <summary>
        /// Updates put the id in the path and then add unit parameters with '?', following the same
        /// pattern as the creates.
        /// </summary>
        public async Task PutContainerSettings(Guid id, ContainerSettings containerSettings)
        {
            var url = $"/api/ContainerSettings/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(containerSettings, url);
        }

        public async Task PutDevice(Guid id, Device device)
        {
            await Put(device, $"/api/Devices/{id}");
        }

        public async Task PutDeviceSchedule(Guid id, DeviceSchedule deviceSchedule)
        {
            var url = $"/api/DeviceSchedules/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(deviceSchedule, url);
        }

        public async Task PutDeviceSensorTrigger(Guid id, DeviceSensorTrigger deviceSensorTrigger, bool bypassFirmwareCheck)
        {
            var url = $"/api/DeviceSensorTriggers/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            // As with the create, this changes the caller's trigger object before it is
            // serialized.
            deviceSensorTrigger.BypassFirmwareCheck = bypassFirmwareCheck;

            await Put(deviceSensorTrigger, url, true);
        }
        
        public async Task PutDeviceTimer(Guid id, DeviceTimer deviceTimer)
        {
            var url = $"/api/DeviceTimers/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(deviceTimer, url);
        }
        
        public async Task PutDosingRecipe(Guid id, DosingRecipe dosingRecipe)
        {
            var url = $"/api/DosingRecipes/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(dosingRecipe, url);
        }

        public async Task PutManualTask(Guid id, ManualTask manualTask)
        {
            var url = $"/api/ManualTasks/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(manualTask, url);
        }

        public async Task PutModuleGroup(Guid id, ModuleGroup moduleGroup)
        {
            await Put(moduleGroup, $"/api/ModuleGroups/{id}");
        }

        public async Task PutModule(Guid id, Module module)
        {
            await Put(module, $"/api/Modules/{id}");
        }

        /// <summary>
        /// The serial numbers themselves are the request body, so they are not joined or escaped
        /// into the URL.
        /// </summary>
        public async Task PutModuleGroupMembers(Guid id, IEnumerable<string> serialNumbers)
        {
            await Put(serialNumbers, $"/api/ModuleGroupMembers/{id}");
        }

        public async Task PutMotorControl(Guid id, MotorControl motorControl)
        {
            await Put(motorControl, $"/api/MotorControls/{id}");
        }
        
        public async Task PutNestCameraSchedule(Guid id, NestCameraSchedule nestCameraSchedule)
        {
            await Put(nestCameraSchedule, $"/api/NestCameraSchedules/{id}");
        }

        public async Task PutProductInventory(string serialNumber, ProductInventory productInventory)
        {
            await Put(productInventory, $"/api/ProductInventories/{serialNumber}");
        }

        public async Task PutRuleGroup(Guid id, RuleGroup ruleGroup)
        {
            await Put(ruleGroup, $"/api/RuleGroups/{id}");
        }

        public async Task PutSensor(Guid id, Sensor sensor)
        {
            var url = $"/api/Sensors/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(sensor, url);
        }

        public async Task PutSensorAlert(Guid id, SensorAlert sensorAlert)
        {
            var url = $"/api/SensorAlerts/{id}";
            var uomQueryString = this.getUnitOfMeasureQueryString();

            if (!string.IsNullOrWhiteSpace(uomQueryString))
            {
                url = url + $"?{uomQueryString}";
            }

            await Put(sensorAlert, url);
        }

        #endregion

        #region Deprecated API Calls

        /// <summary>
        /// The calls in this region still send live requests. They reach the older organization and
        /// customer endpoints.
        /// </summary>
        public async Task<IEnumerable<OrganizationItem>> GetOrganizations()
        {
            return await GetResponse<IEnumerable<OrganizationItem>>($"/api/organizations");
        }

        public async Task<IEnumerable<CustomerResponse>> GetCustomers()
        {
            return await GetResponse<IEnumerable<CustomerResponse>>($"/api/customers");
        }

        public async Task<CustomerResponse> GetMyCustomer()
        {
            return await GetResponse<CustomerResponse>($"/api/Customers/Me");
        }

        /// <summary>
        /// Returns the raw JSON text. A blank or whitespace orgId drops the organizationId
        /// parameter. Any exception is swallowed and reported as null.
        /// </summary>
        public async Task<string> GetMyCustomerJson(string orgId)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(orgId))
                {
                    return await GetResponse($"/api/Customers/Me?organizationId={orgId}", default(CancellationToken), 0, true);
                }
                
                return await GetResponse($"/api/Customers/Me", default(CancellationToken), 0, true);
            }
            catch
            {
                return null;
            }
        }

        #endregion
        
        /// <summary>
        /// Lists the crop steering programs that belong to one rule group, addressed by the group
        /// id in the path.
        /// </summary>
        public async Task<IEnumerable<CropSteeringProgramResponse>> GetCropSteeringPrograms(Guid ruleGroupId)
        {
            return await GetResponse<IEnumerable<CropSteeringProgramResponse>>($"/api/CropSteering/RuleGroup/{ruleGroupId}");
        }

        public async Task DeleteCropSteeringProgram(Guid id)
        {
            await Delete($"/api/CropSteering/{id}");
        }

        /// <summary>
        /// Named Get but posts the program request and returns the computed shot configuration. It
        /// passes throwOnErrorResponse: true.
        /// </summary>
        public async Task<ShotConfiguration> GetShotConfiguration(CropSteeringProgramRequest request)
        {
            return await Post<CropSteeringProgramRequest, ShotConfiguration>(request, "/api/CropSteering/ShotConfiguration", throwOnErrorResponse: true);
        }

        public async Task PutCropSteeringProgram(Guid id, CropSteeringProgramRequest request)
        {
            await Put(request, $"/api/CropSteering/{id}", throwOnErrorResponse: true);
        }

        public async Task PostCropSteeringProgram(CropSteeringProgramRequest request)
        {
            await Post(request, "/api/CropSteering", throwOnErrorResponse: true);
        }

        /// <summary>
        /// Posts the program to the validation endpoint and returns nothing. The caller learns the
        /// result only through how the call completes.
        /// </summary>
        public async Task GetCropSteeringProgramValidation(CropSteeringProgramRequest request)
        {
            await Post(request, "/api/CropSteering/Validate", throwOnErrorResponse: true);
        }

        #region Internal functions

        /// <summary>
        /// Reads the converter's four current unit settings on every call, so a change in the
        /// converter shows up in the next request. Returns null when there is no converter.
        /// </summary>
        private string getUnitOfMeasureQueryString()
        {
            if (_sensorReadingConverter == null)
            {
                return null;
            }

            var tempUnitOfMeasure = _sensorReadingConverter.TemperatureUnitOfMeasure;
            var tdsUnitOfMeasure = _sensorReadingConverter.TdsUnitOfMeasure;
            var lightLevelUnitOfMeasure = _sensorReadingConverter.LightLevelUnitOfMeasure;
            var vpdUnitOfMeasure = _sensorReadingConverter.VpdUnitOfMeasure;

            return getUnitOfMeasureQueryString(tempUnitOfMeasure, tdsUnitOfMeasure, lightLevelUnitOfMeasure, vpdUnitOfMeasure);
        }

        /// <summary>
        /// Adds a "name=value&amp;" pair for each unit that has a value, in a fixed order:
        /// temperature, TDS, light level, VPD. Values are written by enum ToString, which gives the
        /// member name.
        /// </summary>
        private static string getUnitOfMeasureQueryString(UnitOfMeasure? tempUnitOfMeasure, UnitOfMeasure? tdsUnitOfMeasure, UnitOfMeasure? lightLevelUnitOfMeasure, UnitOfMeasure? vpdUnitOfMeasure)
        {
            var stringBuilder = new StringBuilder();

            if (tempUnitOfMeasure.HasValue)
            {
                stringBuilder.Append($"tempUnitOfMeasure={tempUnitOfMeasure}&");
            }

            if (tdsUnitOfMeasure.HasValue)
            {
                stringBuilder.Append($"tdsUnitOfMeasure={tdsUnitOfMeasure}&");
            }

            if (lightLevelUnitOfMeasure.HasValue)
            {
                stringBuilder.Append($"lightLevelUnitOfMeasure={lightLevelUnitOfMeasure}&");
            }

            if (vpdUnitOfMeasure.HasValue)
            {
                stringBuilder.Append($"vpdUnitOfMeasure={vpdUnitOfMeasure}&");
            }

            // Strips the trailing '&'. For example, Fahrenheit temperature and Imperial TDS with
            // no light or VPD unit gives "tempUnitOfMeasure=Fahrenheit&tdsUnitOfMeasure=Imperial".
            // With all four null the result is "", which callers skip as whitespace.
            return stringBuilder.ToString().TrimEnd('&');
        }

        #endregion
        /// <summary>
        /// Submits an account deletion request as the POST body and returns nothing.
        /// </summary>
        public async Task PostAccountDeleteRequest(AccountDeleteRequest accountDeleteRequest)
        {
            await Post(accountDeleteRequest, $"/api/AccountDeleteRequests");
        }

        /// <summary>
        /// A null orgId is written as an empty value, giving "organizationId=". The result uses the
        /// v2 room item model.
        /// </summary>
        public async Task<IEnumerable<Elnorex.Models.Api.v2.RoomPageItemResponse>> GetRooms(Guid? orgId)
        {
            return await GetResponse<IEnumerable<Elnorex.Models.Api.v2.RoomPageItemResponse>>($"/api/rooms/equipment?organizationId={orgId}");
        }
    }
}
