/*
 * Wraps the Azure IoT Hub REST API for edge devices: it reads and patches device twins, module
 * twins and twin tags, and it invokes direct methods on edge modules to restart modules and to
 * query or write BACnet data. Every request gets a new HttpClient from getNewClient. These clients
 * share one message handler and carry a shared-access token generated for the target device id.
 * Deployment work flows from SetDeploymentTags or CopyDeviceTagsJson into setDeviceTags and then
 * PatchDeviceTags. Ring strings read back through extractDeviceTagObjects are mapped to enums or
 * stage numbers. A single instance is created lazily by Create and reused for the life of the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Models;
using Elnorex.Models.Api;
using Elnorex.Models.AzureIotEdge;
using Elnorex.Models.Operational;
using System.IO.BACnet;
using Elnorex.Services.IotHubApi.Models;
using Elnorex.Services.WebServices;
using Elnorex.Web.CustomerPortal.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Customer = Elnorex.Models.Operational.Customer;
using Container = Elnorex.Models.Operational.Container;

namespace Elnorex.Services.IotHubApi
{
    /// <summary>
    /// Instances are only obtainable through Create, because the constructor is private, so all
    /// callers share one client and its handler.
    /// </summary>
    public class IotHubApiClient : WebServiceClient, IIotHubApiClient
    {
        /// <summary>
        /// Hub root address. The twin reads append "/twins/..." to it, while the patch, post and
        /// query methods append "twins/..." or "devices/..." directly, so those rely on this
        /// value's own trailing slash.
        /// </summary>
        readonly Uri _baseUri;
        /// <summary>
        /// Key material handed to IotHubSasToken.GenerateSasToken for every request. The write,
        /// method and post methods refuse to run when it is blank.
        /// </summary>
        readonly string _sasToken;
        /// <summary>
        /// Policy name passed alongside the key when each per-request token is generated.
        /// </summary>
        readonly string _hubPolicy;
        /// <summary>
        /// Used for the strongly typed twin reads (DeviceTwin, DeviceTwin.Tags, ModuleTwin). The
        /// patch and property-list paths call Newtonsoft directly instead.
        /// </summary>
        readonly JsonConverter _jsonConverter;

        /// <summary>
        /// Fallbacks returned by the BACnet getters whenever the twin cannot be read, the property
        /// is absent or it fails to convert to uint.
        /// </summary>
        const uint _maxMasterDefault = 32;
        const uint _writePriorityDefault = 5;
        const uint _bacnetDeviceIdDefault = 314162;

        /// <summary>
        /// Static so that every instance draws from one generator when picking canary and public
        /// ring segments for devices that have no existing segment.
        /// </summary>
        private static readonly Random _random = new Random();
        /// <summary>
        /// One handler reused by every HttpClient built in getNewClient. The clients are created
        /// with disposeHandler false, so disposing a client leaves this handler usable.
        /// </summary>
        private readonly HttpMessageHandler _messageHandler = new HttpClientHandler();

        /// <summary>
        /// Stores the hub settings read by Create. The base class receives the same address.
        /// </summary>
        private IotHubApiClient(Uri baseUri, string sasToken, string hubPolicy) : base(baseUri)
        {
            _baseUri = baseUri;
            _sasToken = sasToken;
            _hubPolicy = hubPolicy;
            _jsonConverter = new JsonConverter();
        }

        static IotHubApiClient _iotHubApiClient;
        static readonly object _lock = new object();

        /// <summary>
        /// Returns the process-wide client, building it on first use from the AzureIotHubUri,
        /// AzureIotHubToken and AzureIotHubPolicy settings. A null config always throws, but on
        /// later calls a non-null config is otherwise ignored, so a changed setting has no effect
        /// after the first call.
        /// </summary>
        public static IotHubApiClient Create(IConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            
            // Double-checked locking: the outer test avoids taking the lock once the instance
            // exists, and the inner test stops two threads that both saw null from each building a
            // client.
            if (_iotHubApiClient == null)
            {
                lock (_lock)
                {
                    if (_iotHubApiClient == null)
                    {
                        var url = new Uri(config["AzureIotHubUri"]);
                        var token = config["AzureIotHubToken"];
                        var policy = config["AzureIotHubPolicy"];
                        _iotHubApiClient = new IotHubApiClient(url, token, policy);
                    }
                }
            }

            return _iotHubApiClient;
        }
        
        /// <summary>
        /// Synchronous variant that blocks on the GET until the twin arrives. It returns the raw
        /// "tags" section as JSON text, or null when the twin has no tags. Any HTTP failure
        /// surfaces as an exception from Result.
        /// </summary>
        public string GetDeviceTagsJson(string azureEdgeDeviceId)
        {
            var client = getNewClient("application/json", azureEdgeDeviceId);
            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}?api-version=2020-05-31-preview";

            // ask Azure for the device
            var json = client.GetStringAsync(uri).Result;

            // parse the device properties into a JSON object
            var device = JObject.Parse(json);

            // select just the tags part of our device twin
            return device["tags"]?.ToString();
        }

        /// <summary>
        /// Moves the product tags from one device to another. The old device's tags are read, the
        /// product and ring are derived from whichever product ring tag is filled, and the new
        /// device is patched with those values plus the old CustomerSite and TimeZone.
        /// </summary>
        public async Task CopyDeviceTagsJson(string oldEdgeDeviceId, string newEdgeDeviceId)
        {
            // ask Azure for the old tags
            var oldTags = await GetDeviceTags(oldEdgeDeviceId);
            // Because tags are rejected here when null, extractDeviceTagObjects never takes its
            // "no tags" branch on this path. If none of the four ring tags is filled, product
            // comes back as None, and setDeviceTags then sets no product ring tag on the new
            // device.
            if (oldTags == null)
            {
                throw new ArgumentNullException(nameof(oldTags));
            }
            
            // take any deployment ring and get a product type
            extractDeviceTagObjects(oldTags, out var deploymentRingValue, out var product);

            // setDeviceTags also clears every solution tag and recomputes Stage from the copied
            // ring, so the new device ends up with a fresh tag set, not an exact copy.
            await setDeviceTags(newEdgeDeviceId, product, oldTags.CustomerSite, deploymentRingValue, oldTags.TimeZone);
        }
        
        /// <summary>
        /// Copies MaxMaster, Priority, DeviceId and SecondIp from one device's BACnet module twin
        /// to another's, then restarts that module on the new device. Only the two BACnet module
        /// types are accepted.
        /// </summary>
        public async Task CopyBacnetProperties(string oldEdgeDevieId, string newEdgeDeviceId, EdgeModuleType moduleType)
        {
            if (moduleType != EdgeModuleType.BacnetMSTPModule && moduleType != EdgeModuleType.BacnetRouterModule)
            {
                throw new Exception("Module incompatible to bacnet properties");
            }

            // GetModuleTwinImages returns either an empty list or a fixed list that always names
            // both BACnet modules. The check below therefore ends the copy silently only when the
            // old id is blank or its edgeAgent twin returns 404, not when the module is merely
            // missing on the device.
            var images = await GetModuleTwinImages(oldEdgeDevieId);

            if (!images.Where(m => m.Name == moduleType.ToString()).Any())
            {
                return;
            }

            // GetModuleTwin turns every failure into null, so a missing twin, a network error and
            // a bad parse all end in the same exception here.
            var moduleTwin = await GetModuleTwin(oldEdgeDevieId, moduleType);
            if (moduleTwin == null)
            {
                throw new Exception("Error getting module twin.");
            }

            // PostToBacnetModule returns false rather than throwing, so its result is checked
            // explicitly. The restart below only happens after the desired properties were
            // accepted.
            if (!await PostToBacnetModule(newEdgeDeviceId, moduleType, moduleTwin.properties.desired.MaxMaster, 
                                     moduleTwin.properties.desired.Priority, moduleTwin.properties.desired.DeviceId, 
                                     moduleTwin.properties.desired.SecondIp))
            {
                throw new Exception("Error setting module twin.");
            }
            // The restart result is not checked, so the copy counts as done once the twin patch
            // succeeded.
            await RestartEdgeModule(newEdgeDeviceId, moduleType);
            return;
        }
        
        /// <summary>
        /// Typed counterpart of GetDeviceTagsJson. A twin without a "tags" section yields null
        /// rather than an empty Tags object, and HTTP errors such as 404 propagate to the caller.
        /// </summary>
        public async Task<DeviceTwin.Tags> GetDeviceTags(string azureEdgeDeviceId)
        {
            var client = getNewClient("application/json", azureEdgeDeviceId);
            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}?api-version=2020-05-31-preview";

            // ask Azure for the device
            var json = await client.GetStringAsync(uri);

            // parse the device properties into a JSON object
            var device = JObject.Parse(json);

            // select just the tags part of our device twin
            var tags = device["tags"]?.ToString();
            // Callers such as extractDeviceTagObjects and getDeploymentRing treat null as "device
            // has no tags", so this early return must not be replaced with an empty object.
            if (tags == null) return null;

            return _jsonConverter.DeserializeJson<DeviceTwin.Tags>(tags);
        }

        /// <summary>
        /// Reads the whole device twin and deserializes it. Failures are not caught here.
        /// </summary>
        public async Task<DeviceTwin> GetDeviceTwin(string azureDeviceId)
        {
            var client = getNewClient("application/json", azureDeviceId);
            string uri = $"{_baseUri}/twins/{azureDeviceId}?api-version=2020-05-31-preview";

            // ask Azure for the device
            var json = await client.GetStringAsync(uri);
            
            // deserialize the complete twin into our strongly type model
            return _jsonConverter.DeserializeJson<DeviceTwin>(json);
        }

        /// <summary>
        /// Patches the device twin with nulls omitted, so only the fields set on deviceTwin change.
        /// Any failure, including a non-success status raised by Patch, is reported as false.
        /// </summary>
        public async Task<bool> SetDeviceTwin(string azureDeviceId, DeviceTwin deviceTwin)
        {
            string uri = $"{_baseUri}/twins/{azureDeviceId}?api-version=2020-05-31-preview";

            try
            {
                // NullValueHandling.Ignore matters here: with the default Include, every unset
                // field would be sent as JSON null, which a twin patch treats as a request to
                // remove that property.
                await Patch(deviceTwin, uri, azureDeviceId, CancellationToken.None, NullValueHandling.Ignore);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Builds a summary of eleven known modules (two system modules and nine custom ones), each
        /// with its desired image, reported image and reported runtime status, all read from the
        /// device's $edgeAgent module twin.
        /// </summary>
        public async Task<IEnumerable<ModuleTwinImage>> GetModuleTwinImages(string azureEdgeDeviceId)
        {
            var moduleTwinImages = new List<ModuleTwinImage>();
            
            // A blank id and a 404 both give an empty list. Callers use that emptiness to tell "no
            // edge device" apart from a device whose modules are simply not deployed.
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return moduleTwinImages;
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/$edgeAgent?api-version=2020-05-31-preview";

            string json;
            try
            {
                // ask Azure for the device
                json = await client.GetStringAsync(uri);
            }
            catch (HttpRequestException e) // if device doesn't exist, return no versions!
            {
                // Only a 404 is recognised, by looking for the status text in the exception
                // message. Any other HTTP failure is rethrown unchanged.
                if (e.Message.Contains("404 (Not Found)"))
                {
                    return moduleTwinImages;
                }

                throw;
            }

            var device = JObject.Parse(json);

            // Desired settings come from the deployment and reported values come from the agent on
            // the device. Comparing the two images shows whether a module is running the image it
            // was assigned.
            var sysSettings = device["properties"]["desired"]["systemModules"];
            var sysReported = device["properties"]["reported"]["systemModules"];
            var modSettings = device["properties"]["desired"]["modules"];
            var modReported = device["properties"]["reported"]["modules"];

            // Each entry is added even when the module is absent from the twin. Its image and
            // status fields are then null, so the list always has the same eleven names in the
            // same order.
            moduleTwinImages.Add(new ModuleTwinImage("$edgeAgent", getModuleImage(sysSettings, $"edgeAgent"), getModuleImage(sysReported, $"edgeAgent"), getModuleImageRuntimeStatus(sysReported, $"edgeAgent")));
            moduleTwinImages.Add(new ModuleTwinImage("$edgeHub", getModuleImage(sysSettings, $"edgeHub"), getModuleImage(sysReported, $"edgeHub"), getModuleImageRuntimeStatus(sysReported, $"edgeHub")));
            moduleTwinImages.Add(new ModuleTwinImage("BacnetMSTPModule", getModuleImage(modSettings, $"BacnetMSTPModule"), getModuleImage(modReported, $"BacnetMSTPModule"), getModuleImageRuntimeStatus(modReported, $"BacnetMSTPModule")));
            moduleTwinImages.Add(new ModuleTwinImage("BacnetRouterModule", getModuleImage(modSettings, $"BacnetRouterModule"), getModuleImage(modReported, $"BacnetRouterModule"), getModuleImageRuntimeStatus(modReported, $"BacnetRouterModule")));
            moduleTwinImages.Add(new ModuleTwinImage("ConfigurationModule", getModuleImage(modSettings, $"ConfigurationModule"), getModuleImage(modReported, $"ConfigurationModule"), getModuleImageRuntimeStatus(modReported, $"ConfigurationModule")));
            moduleTwinImages.Add(new ModuleTwinImage("DevicePerformanceModule", getModuleImage(modSettings, $"DevicePerformanceModule"), getModuleImage(modReported, $"DevicePerformanceModule"), getModuleImageRuntimeStatus(modReported, $"DevicePerformanceModule")));
            moduleTwinImages.Add(new ModuleTwinImage("EdgeProxy", getModuleImage(modSettings, $"EdgeProxy"), getModuleImage(modReported, $"EdgeProxy"), getModuleImageRuntimeStatus(modReported, $"EdgeProxy")));
            moduleTwinImages.Add(new ModuleTwinImage("ExpansionModule", getModuleImage(modSettings, $"ExpansionModule"), getModuleImage(modReported, $"ExpansionModule"), getModuleImageRuntimeStatus(modReported, $"ExpansionModule")));
            moduleTwinImages.Add(new ModuleTwinImage("LocalNetworkModule", getModuleImage(modSettings, $"LocalNetworkModule"), getModuleImage(modReported, $"LocalNetworkModule"), getModuleImageRuntimeStatus(modReported, $"LocalNetworkModule")));
            moduleTwinImages.Add(new ModuleTwinImage("RadioServiceModule", getModuleImage(modSettings, $"RadioServiceModule"), getModuleImage(modReported, $"RadioServiceModule"), getModuleImageRuntimeStatus(modReported, $"RadioServiceModule")));
            moduleTwinImages.Add(new ModuleTwinImage("RulesEngineModule", getModuleImage(modSettings, $"RulesEngineModule"), getModuleImage(modReported, $"RulesEngineModule"), getModuleImageRuntimeStatus(modReported, $"RulesEngineModule")));

            return moduleTwinImages;
        }

        /// <summary>
        /// Reads a module's reported runtime status. A missing module gives null through the
        /// null-conditional. A missing runtimeStatus, or a null moduleToken, throws inside the try
        /// and is also turned into null.
        /// </summary>
        private static string getModuleImageRuntimeStatus(JToken moduleToken, string moduleName)
        {
            try
            {
                // The ?. only guards the module lookup. Everything after it relies on the catch
                // for missing fields.
                return moduleToken[moduleName]?["runtimeStatus"].Value<string>();
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Same pattern as getModuleImageRuntimeStatus, but it reads settings.image. A module that
        /// exists but has no settings section also yields null through the catch.
        /// </summary>
        private static string getModuleImage(JToken moduleToken, string moduleName)
        {
            try
            {
                return moduleToken[moduleName]?["settings"]["image"].Value<string>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the image a single named module reports as running, or null. Only the reported
        /// "modules" section is searched, so the system modules $edgeAgent and $edgeHub are never
        /// found by this method. HTTP failures propagate.
        /// </summary>
        public async Task<string> GetEdgeModuleImageName(string azureEdgeDeviceId, string moduleName)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return null;
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/$edgeAgent?api-version=2020-05-31-preview";

            // ask Azure for the device
            var json = await client.GetStringAsync(uri);
            var device = JObject.Parse(json);
            // The JObject indexer returns null for an absent key, which is why this value can be
            // null and is tested below before use.
            var modReported = device["properties"]["reported"]["modules"];

            if (modReported != null)
            {
                return getModuleImage(modReported, moduleName);
            }

            return null;
        }

        /// <summary>
        /// Returns the MS/TP MaxMaster desired on the BacnetMSTPModule twin. A blank id, any HTTP
        /// or parse failure, or a missing property all fall back to 32.
        /// </summary>
        public async Task<uint> GetMaxMstpMaster(string azureEdgeDeviceId)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return _maxMasterDefault;
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            try
            {
                string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/BacnetMSTPModule?api-version=2020-05-31-preview";

                // ask Azure for the device
                var json = await client.GetStringAsync(uri);

                // parse the device properties into a JSON object
                var device = JObject.Parse(json);

                // Any exception thrown while fetching or parsing, including a missing "properties"
                // or "desired" section, is caught by the bare catch below and becomes the default.
                return getModuleMaxMaster(device["properties"]["desired"]);
            }
            catch
            {
                return _maxMasterDefault;
            }
        }
        
        /// <summary>
        /// Returns the typed twin of the given module. The module type's enum name forms the URL
        /// segment, so the enum names must match the deployed module names. Every failure becomes
        /// null.
        /// </summary>
        public async Task<ModuleTwin> GetModuleTwin(string azureEdgeDeviceId, EdgeModuleType moduleType)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return null;
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            try
            {
                // For example, EdgeModuleType.BacnetRouterModule gives
                // ".../modules/BacnetRouterModule".
                string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/{moduleType}?api-version=2020-05-31-preview";

                // ask Azure for the device
                var json = await client.GetStringAsync(uri);

                // deserialize the complete twin into our strongly type model
                return _jsonConverter.DeserializeJson<ModuleTwin>(json);
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Reads edgeHub's reported status and last start time from the $edgeAgent twin. Both
        /// values are null when the id is blank or the fields are absent, but HTTP failures are not
        /// caught.
        /// </summary>
        public async Task<(string status, DateTime? lastStartTimeUtc)> GetEdgeHubStatus(string azureEdgeDeviceId)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return (null, null);
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);

            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/$edgeAgent?api-version=2020-05-31-preview";

            // ask Azure for the device
            var json = await client.GetStringAsync(uri);

            // parse the device properties into a JSON object
            var device = JObject.Parse(json);

            // Every hop is null-conditional here, unlike the image readers, so a partially
            // reported twin yields nulls instead of an exception.
            var edgeHub = device["properties"]?["reported"]?["systemModules"]?["edgeHub"];
            var status = edgeHub?["status"]?.Value<string>();
            // Value<DateTime>() on the reported timestamp. The outer ?. makes the result a
            // DateTime? that stays null when the field is absent.
            var lastStartTimeUtc = edgeHub?["lastStartTimeUtc"]?.Value<DateTime>();

            return (status, lastStartTimeUtc);
        }
        
        /// <summary>
        /// Reads desired MaxMaster. An absent property falls back to 32 through the ?? chain, and a
        /// value that cannot convert to uint throws and falls back to 32 through the catch. For
        /// example, a desired MaxMaster of 127 returns 127.
        /// </summary>
        private static uint getModuleMaxMaster(JToken moduleToken)
        {
            try
            {
                // The uint is widened through int? only so that ?? can supply the default. The
                // cast back to uint below restores the original value.
                var maxMaster = (int?)moduleToken["MaxMaster"]?.Value<uint>() ?? (int)_maxMasterDefault;
                return (uint) maxMaster;
            }
            catch (Exception)
            {
                return _maxMasterDefault;
            }
        }

        /// <summary>
        /// Module-twin counterpart of SetDeviceTwin. Nulls are omitted, so only set properties are
        /// patched, and any failure returns false.
        /// </summary>
        public async Task<bool> SetModuleTwin(string azureEdgeDeviceId, EdgeModuleType moduleType, ModuleTwin moduleTwin)
        {
            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/{moduleType}?api-version=2020-05-31-preview";

            try
            {
                await Patch(moduleTwin, uri, azureEdgeDeviceId, CancellationToken.None, NullValueHandling.Ignore);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Returns the BACnet write priority desired on the given module's twin, falling back to 5
        /// on a blank id, a failure or a missing value.
        /// </summary>
        public async Task<uint> GetBacnetWritePriority(string azureEdgeDeviceId, EdgeModuleType moduleType)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return _writePriorityDefault;
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            try
            {
                string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/{moduleType}?api-version=2020-05-31-preview";

                // ask Azure for the device
                var json = await client.GetStringAsync(uri);
                var device = JObject.Parse(json);

                return getBacnetPriority(device["properties"]["desired"]);
            }
            catch
            {
                return _writePriorityDefault;
            }
        }

        /// <summary>
        /// Same conversion scheme as getModuleMaxMaster, applied to the "Priority" property with 5
        /// as the fallback.
        /// </summary>
        private static uint getBacnetPriority(JToken moduleToken)
        {
            try
            {
                var priority = (int?)moduleToken["Priority"]?.Value<uint>() ?? (int)_writePriorityDefault;
                return (uint) priority;
            }
            catch (Exception)
            {
                return _writePriorityDefault;
            }
        }
        
        /// <summary>
        /// Returns the Ethernet address that DevicePerformanceModule reports. The text "N/A" stands
        /// in for a blank id, any failure or an absent value, so callers can display the result
        /// directly.
        /// </summary>
        public async Task<string> GetDeviceIp(string azureEdgeDeviceId)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return "N/A";
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            try
            {
                string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/DevicePerformanceModule?api-version=2020-05-31-preview";

                // ask Azure for the device
                var json = await client.GetStringAsync(uri);

                // parse the device properties into a JSON object
                var device = JObject.Parse(json);

                // The address is read from the reported section, because it is observed on the
                // device rather than configured.
                return getEthernetIpAddress(device["properties"]["reported"]);
            }
            catch
            {
                return "N/A";
            }
        }
        
        /// <summary>
        /// Converts the reported EthernetIpAddress to a string. Both a missing property and a
        /// conversion error give "N/A".
        /// </summary>
        private static string getEthernetIpAddress(JToken moduleToken)
        {
            try
            {
                return moduleToken["EthernetIpAddress"]?.Value<string>() ?? "N/A";
            }
            catch (Exception)
            {
                return "N/A";
            }
        }
        
        /// <summary>
        /// Returns the BACnet device instance desired on the module twin, falling back to the class
        /// default when the id is blank or on any failure.
        /// </summary>
        public async Task<uint> GetBacnetDeviceId(string azureEdgeDeviceId, EdgeModuleType moduleType)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return _bacnetDeviceIdDefault;
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            try
            {
                string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/{moduleType}?api-version=2020-05-31-preview";

                // ask Azure for the device
                var json = await client.GetStringAsync(uri);
                var device = JObject.Parse(json);

                return getBacnetDeviceId(device["properties"]["desired"]);
            }
            catch
            {
                return _bacnetDeviceIdDefault;
            }
        }

        /// <summary>
        /// Returns the SecondIp desired on the BacnetRouterModule twin. A blank id or a failure
        /// gives an empty string, but a twin without SecondIp gives null, so callers may see
        /// either.
        /// </summary>
        public async Task<string> GetRevPiPortBIp(string azureEdgeDeviceId)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                return "";
            }

            var client = getNewClient("application/json", azureEdgeDeviceId);
            try
            {
                string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}/modules/{EdgeModuleType.BacnetRouterModule}?api-version=2020-05-31-preview";

                // ask Azure for the device
                var json = await client.GetStringAsync(uri);
                var device = JObject.Parse(json);

                // The router module is always queried here, whatever module the caller deals with.
                return getRevPiPortB(device["properties"]["desired"]);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same conversion scheme as getModuleMaxMaster, applied to the "DeviceId" property with
        /// the class's device-id default.
        /// </summary>
        private static uint getBacnetDeviceId(JToken moduleToken)
        {
            try
            {
                var deviceId = (int?) moduleToken["DeviceId"]?.Value<uint>() ?? (int)_bacnetDeviceIdDefault;
                return (uint) deviceId;
            }
            catch (Exception e)
            {
                return _bacnetDeviceIdDefault;
            }
        }

        /// <summary>
        /// Returns null, not the empty string used by GetRevPiPortBIp, when SecondIp is missing or
        /// unconvertible.
        /// </summary>
        private static string getRevPiPortB(JToken moduleToken)
        {
            try
            {
                return moduleToken["SecondIp"]?.Value<string>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the real twin and ring only for non-edge devices. That means no edge id is given
        /// and the device id begins with the fixed prefix tested below. Every other case returns a
        /// placeholder twin with empty strings, zero firmware versions and ring None.
        /// </summary>
        public async Task<Tuple<DeviceTwin, AzureIotDeploymentRing>> GetEspDeviceDetails(string deviceId, string edgeDeviceId)
        {
            // deviceId is dereferenced only when edgeDeviceId is blank, because && short-circuits.
            // A null deviceId with a blank edge id would throw here.
            if (string.IsNullOrWhiteSpace(edgeDeviceId) && deviceId.StartsWith("000000000000"))
            {
                var deviceTwin = await GetDeviceTwin(deviceId);
                AzureIotDeploymentRing deploymentRing = AzureIotDeploymentRing.None;
                // The tag is lowercased before matching, so "Canary-50" and "canary-50" both map
                // to Canary. Any value not listed, or a missing tag, leaves the ring at None.
                switch (deviceTwin.tags?.deploymentRing?.ToLower())
                {
                    case "dev":
                        deploymentRing = AzureIotDeploymentRing.Dev;
                        break;
                    case "qa":
                        deploymentRing = AzureIotDeploymentRing.QA;
                        break;
                    case "beta":
                    case "canary-10":
                        deploymentRing = AzureIotDeploymentRing.Beta;
                        break;
                    case "canary-50":
                    case "canary":
                    case "canary-100":
                        deploymentRing = AzureIotDeploymentRing.Canary;
                        break;
                    case "public-20":
                    case "public-60":
                    case "public":
                    case "public-100":
                        deploymentRing = AzureIotDeploymentRing.Public;
                        break;
                }

                return new Tuple<DeviceTwin, AzureIotDeploymentRing>(deviceTwin, deploymentRing);
            }

            // The placeholder fills every nested object, so callers can read tags.deploymentRing
            // and firmware versions without null checks.
            return new Tuple<DeviceTwin, AzureIotDeploymentRing>(new DeviceTwin
            {
                connectionState = "",
                lastActivityTime = new DateTime(),
                tags = new DeviceTwin.Tags()
                {
                    deploymentRing = ""
                },
                properties = new DeviceTwin.Properties
                {
                    desired = new DeviceTwin.Desired
                    {
                        firmware = new DeviceTwin.Firmware
                        {
                            version = 0
                        },
                        rfRepeater = false
                    },
                    reported = new DeviceTwin.Reported
                    {
                        firmware = new DeviceTwin.Firmware
                        {
                            version = 0
                        }
                    }
                }
            }, AzureIotDeploymentRing.None);
        }
        
        /// <summary>
        /// Describes an edge device's current product, ring, ring segment, raw ring text and
        /// version, all derived from its twin tags. A blank id or a 404 gives default.
        /// </summary>
        public async Task<AzureIotEdgeDeploymentDetails> GetProductDeployment(string azureEdgeDeviceId)
        {
            if (string.IsNullOrWhiteSpace(azureEdgeDeviceId))
            {
                // A default result and a device with no ring tags look different: the second still
                // returns an object whose Product and DeploymentRing may be None.
                return default;
            }

            DeviceTwin.Tags deviceTags;

            try
            {
                // ask Azure for the product tags
                deviceTags = await GetDeviceTags(azureEdgeDeviceId);
            }
            catch (HttpRequestException e)
            {
                // Only a 404 is absorbed. Any other HTTP failure is rethrown.
                if (e.Message.Contains("404 (Not Found)"))
                {
                    return default;
                }
                throw;
            }

            var deploymentRing = AzureIotEdgeDeploymentRing.None;
            byte? deploymentRingSegment = null;
            // If GetDeviceTags returned null, this sets Assistant and "debug", so a twin without
            // tags is reported as a debug Assistant device.
            extractDeviceTagObjects(deviceTags, out var deploymentRingValue, out var product);
            
            // Only the exact lowercase strings written by SetDeploymentTags are recognised. For
            // example, "public-60" gives Public with segment 60, while "beta" or "none" leave ring
            // None and segment null. The raw text is still returned in DeploymentRingValue.
            switch (deploymentRingValue)
            {
                case "debug":
                    deploymentRing = AzureIotEdgeDeploymentRing.Debug;
                    break;
                case "qa":
                    deploymentRing = AzureIotEdgeDeploymentRing.QA;
                    break;
                case "canary-10":
                    deploymentRing = AzureIotEdgeDeploymentRing.Beta;
                    break;
                case "canary-50":
                    deploymentRing = AzureIotEdgeDeploymentRing.Canary;
                    deploymentRingSegment = 50;
                    break;
                case "canary-100":
                    deploymentRing = AzureIotEdgeDeploymentRing.Canary;
                    deploymentRingSegment = 100;
                    break;
                case "public-20":
                    deploymentRing = AzureIotEdgeDeploymentRing.Public;
                    deploymentRingSegment = 20;
                    break;
                case "public-60":
                    deploymentRing = AzureIotEdgeDeploymentRing.Public;
                    deploymentRingSegment = 60;
                    break;
                case "public-100":
                    deploymentRing = AzureIotEdgeDeploymentRing.Public;
                    deploymentRingSegment = 100;
                    break;
            }
            
            // When tags exist but have no Version, "0.0" is reported.
            return new AzureIotEdgeDeploymentDetails()
            {
                Product = product,
                DeploymentRing = deploymentRing,
                DeploymentRingSegment = deploymentRingSegment,
                DeploymentRingValue = deploymentRingValue,
                Version = deviceTags?.Version ?? "0.0"
            };
        }

        /// <summary>
        /// Shared write path for twin updates. It serializes the entity with the chosen null
        /// handling, sends PATCH and throws HttpRequestException on any non-success status. The
        /// Set* and PostTo* wrappers turn that exception into false.
        /// </summary>
        protected async Task Patch<T>(T entity, string requestUri, string azureEdgeDeviceId, CancellationToken cancellationToken, NullValueHandling nullValueHandling = NullValueHandling.Include)
        {
            var client = getNewClient("application/json", azureEdgeDeviceId);
            // With the default Include, null members go out as JSON null, which removes those
            // properties from the twin. Callers that only want to change set fields pass
            // NullValueHandling.Ignore.
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(entity, new Newtonsoft.Json.JsonSerializerSettings() { NullValueHandling = nullValueHandling }), Encoding.UTF8, "application/json");
            var result = await client.PatchAsync(requestUri, content, cancellationToken);
            // Throwing here is what makes the wrappers' catch blocks see a rejected patch as a
            // failure.
            result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// POST that throws on a non-success status and otherwise hands back the response body. It
        /// is used where callers only need success, or parse the body only after success.
        /// </summary>
        protected async Task<HttpContent> Post(string stringContent, string requestUri, string azureEdgeDeviceId, CancellationToken cancellationToken)
        {
            var client = getNewClient("application/json", azureEdgeDeviceId);
            var content = new StringContent(stringContent, Encoding.UTF8, "application/json");
            var result = await client.PostAsync(requestUri, content, cancellationToken);
            result.EnsureSuccessStatusCode();
            return result.Content;
        }

        /// <summary>
        /// POST that returns the response whatever its status. Callers that must read the module's
        /// error payload from a failed direct-method call use this, then check the status
        /// themselves.
        /// </summary>
        protected async Task<HttpResponseMessage> PostUnSafe(string stringContent, string requestUri, string azureEdgeDeviceId, CancellationToken cancellationToken)
        {
            var client = getNewClient("application/json", azureEdgeDeviceId);
            var content = new StringContent(stringContent, Encoding.UTF8, "application/json");
            return await client.PostAsync(requestUri, content, cancellationToken);
        }

        /// <summary>
        /// Change specified tag key names (don't have to specify all keys).
        /// Also, creates the specified tag key name if it doesn't already exist.
        /// </summary>
        /// <param name="azureEdgeDeviceId">device to target (not necessarily an Azure Edge device)</param>
        /// <param name="tags">The tag key:value pairs you wish to modify</param>
        /// <returns></returns>
        public async Task PatchDeviceTags(string azureEdgeDeviceId, IEnumerable<KeyValuePair<string, object>> tags)
        {
            // set updated tags as Azure expects
            var deviceTags = new JObject();
            // The body has the shape {"tags":{key:value,...}}. Keys not listed are left alone by
            // the patch, and a key listed twice keeps its last value because the indexer
            // overwrites.
            deviceTags["tags"] = new JObject();

            foreach (var t in tags)
            {
                // A null value becomes JSON null, which removes that tag. setDeviceTags relies on
                // this to clear the tags of other products.
                deviceTags["tags"][t.Key] = t.Value != null ? JToken.FromObject(t.Value) : null;
            }

            var content = new StringContent(deviceTags.ToString(), Encoding.UTF8, "application/json");

            // call into Azure
            var client = getNewClient("application/json", azureEdgeDeviceId);
            string uri = $"{_baseUri}/twins/{azureEdgeDeviceId}?api-version=2020-05-31-preview";

            // Unlike Patch, this does not call EnsureSuccessStatusCode, so a rejected tag update
            // raises no exception here.
            await client.PatchAsync(uri, content, CancellationToken.None);
        }
        
        /// <summary>
        /// Uses REST API to call... PostToConfigModule
        /// https://docs.microsoft.com/en-us/rest/api/iothub/device-twins/update-module-twin
        /// </summary>
        /// <param name="azureEdgeDeviceId"></param>
        /// <param name="dortadexDeviceId"></param>
        /// <returns></returns>
        public async Task<bool> PostToConfigModule(string azureEdgeDeviceId, string dortadexDeviceId)
        {
            // Guard shared by every write and direct-method call: without the configured key no
            // valid token can be produced, so it fails fast with a configuration hint.
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/ConfigurationModule?api-version=2020-05-31-preview";

            // Only DortadexDeviceId is set on the desired section. Patch is called below with its
            // default of including nulls, so any other member of Desired that is null is
            // serialized as null as well.
            ModuleTwin configurationModuleTwin = new ModuleTwin
            {
                properties = new Properties
                {
                    desired = new Desired
                    {
                        DortadexDeviceId = dortadexDeviceId
                    }
                }
            };

            try
            {
                // Any failure, including a non-success status thrown by Patch, is reported as
                // false rather than raised.
                await Patch(configurationModuleTwin, uri, azureEdgeDeviceId, CancellationToken.None);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Uses REST API to call...
        /// https://docs.microsoft.com/en-us/rest/api/iothub/device-twins/update-module-twin
        /// </summary>
        /// <param name="azureEdgeDeviceId"></param>
        /// <param name="maxMaster"></param>
        /// <param name="writePriority"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public async Task<bool> PostToBacnetModule(string azureEdgeDeviceId, EdgeModuleType moduleType, uint? maxMaster, uint? writePriority, uint? deviceId, string secondIp)
        {
            // Writes MaxMaster, Priority, DeviceId and SecondIp to the desired section of the
            // given BACnet module's twin. A null argument is sent as JSON null, not omitted,
            // because Patch keeps its default null handling here.
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/{moduleType}?api-version=2020-05-31-preview";

            // The nested objects are created one by one so that properties.desired exists before
            // its fields are assigned.
            var bacnetModuleTwin = new ModuleTwin();
            bacnetModuleTwin.properties = new Properties();
            bacnetModuleTwin.properties.desired = new Desired();
            bacnetModuleTwin.properties.desired.MaxMaster = maxMaster;
            bacnetModuleTwin.properties.desired.Priority = writePriority;
            bacnetModuleTwin.properties.desired.DeviceId = deviceId;
            bacnetModuleTwin.properties.desired.SecondIp = secondIp;

            try
            {
                // The module only sees the new values through its twin. CopyBacnetProperties
                // follows this call with a restart.
                await Patch(bacnetModuleTwin, uri, azureEdgeDeviceId, CancellationToken.None);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs an IoT Hub device query and returns the raw response whatever its status. The
        /// caller must check the status and read the body.
        /// </summary>
        public async Task<HttpResponseMessage> Query(string query)
        {
            // The query text is placed between quotes without JSON escaping, so it must not
            // contain double quotes or backslashes. For example, SELECT * FROM devices becomes
            // {"query":"SELECT * FROM devices"}.
            string queryString = $"{{\"query\":\"{query}\"}}";
            
            // call into Azure
            string uri = $"{_baseUri}devices/query?api-version=2020-05-31-preview";

            // The literal "query" stands in for a device id, so the token's resource string
            // becomes the hub address followed by "devices/query".
            return await PostUnSafe(queryString, uri, "query", CancellationToken.None);
        }

        /// <summary>
        /// Uses the enum name as the module name. For example, BacnetMSTPModule restarts the module
        /// of that name.
        /// </summary>
        public async Task<bool> RestartEdgeModule(string azureEdgeDeviceId, EdgeModuleType moduleType)
        {
            return await RestartEdgeModule(azureEdgeDeviceId, moduleType.ToString());
        }

        /// <summary>
        /// Asks the device's $edgeAgent to restart one module through the RestartModule direct
        /// method. Any failure, including a non-success status from Post, returns false.
        /// </summary>
        public async Task<bool> RestartEdgeModule(string azureEdgeDeviceId, string moduleName)
        {
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }

            // Body shape:
            // {"methodName":"RestartModule","payload":{"schemaVersion":"1.0","id":moduleName}},
            // sent to $edgeAgent's methods endpoint and not to the module itself.
            var restartModule = new JObject();
            restartModule["methodName"] = "RestartModule";

            var pl = new JObject();
            pl["schemaVersion"] = "1.0";
            pl["id"] = moduleName;

            restartModule["payload"] = pl;

            string postBody = restartModule.ToString(Newtonsoft.Json.Formatting.Indented);

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/$edgeAgent/methods?api-version=2020-05-31-preview";

            try
            {
                // Post throws on a non-success status, so a device that is offline or rejects the
                // method ends in the catch and returns false.
                await Post(postBody, uri, azureEdgeDeviceId, CancellationToken.None);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Invokes GetDeviceList on the BACnet module and turns each payload entry into a
        /// BacnetDeviceList. Any failure returns an empty list, which looks the same as a network
        /// with no devices.
        /// </summary>
        public async Task<IEnumerable<BacnetDeviceList>> GetBacnetDeviceList(string azureEdgeDeviceId, EdgeModuleType moduleType)
        {
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }
            
            List<BacnetDeviceList> deviceList = new List<BacnetDeviceList>();

            var dlJson = new JObject();
            dlJson["methodName"] = "GetDeviceList";

            var pl = new JObject();
            pl["schemaVersion"] = "1.0";
            // The payload id repeats the module name that is also in the URL.
            pl["id"] = $"{moduleType}";

            dlJson["payload"] = pl;
            string postBody = dlJson.ToString(Newtonsoft.Json.Formatting.Indented);

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/{moduleType}/methods?api-version=2020-05-31-preview";

            try
            {
                // Post throws on a non-success status, so only a successful response reaches the
                // parsing below.
                var response = await Post(postBody, uri, azureEdgeDeviceId, CancellationToken.None);
                var jsonResponse = JObject.Parse(await response.ReadAsStringAsync());
                var payload = jsonResponse["payload"];

                // The payload is expected to be an array of device objects. A missing payload
                // makes the loop throw, and the catch turns that into an empty list.
                foreach (var device in payload)
                {
                    // Entries whose DeviceId does not parse as uint are skipped without error.
                    if (uint.TryParse(device["DeviceId"].ToString(), out var deviceId))
                    {
                        // A missing or unparsable timestamp leaves DateTime.MinValue, which the
                        // invariant "g" format renders as "01/01/0001 00:00", so callers see that
                        // text instead of an empty value.
                        DateTime.TryParse(device["LastIamResponseTimestamp"]?.ToString(), out var lastIamResponseTimestamp);
                        deviceList.Add(new BacnetDeviceList { DeviceId = deviceId, LastResponseTimestamp = lastIamResponseTimestamp.ToString("g", DateTimeFormatInfo.InvariantInfo) ?? "", Address = device["Address"]?.ToString() ?? "N/A" } );
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are not passed on; the caller gets an empty list.
                return new List<BacnetDeviceList>();
            }

            return deviceList;
        }

        /// <summary>
        /// Invokes GetDeviceObjectList for one BACnet device and returns its objects. On failure
        /// the model carries an empty list and an error message taken from the module's payload
        /// when one was received.
        /// </summary>
        public async Task<BacnetDeviceObjectModel> GetBacnetDeviceObjectList(string azureEdgeDeviceId, EdgeModuleType moduleType, uint deviceId)
        {
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }
            
            List<BacnetObject> deviceList = new List<BacnetObject>();

            var dlJson = new JObject();
            dlJson["methodName"] = "GetDeviceObjectList";
            // The device-side method timeout is raised to 180 because listing every object of a
            // device can take longer than the hub's default wait.
            dlJson["responseTimeoutInSeconds"] = 180;
            
            var pl = new JObject();
            pl["schemaVersion"] = "1.0";
            pl["id"] = $"{moduleType}";
            pl["DeviceId"] = deviceId;

            dlJson["payload"] = pl;
            string postBody = dlJson.ToString(Newtonsoft.Json.Formatting.Indented);

            JToken payload = null;
            BacnetDeviceObjectModel returnObj = new BacnetDeviceObjectModel(); 

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/{moduleType}/methods?api-version=2020-05-31-preview";

            try
            {
                // PostUnSafe is used so that the payload can be captured before the status check.
                // A failing module call then still provides its own error text for ErrorMessage.
                var responseMessage = await PostUnSafe(postBody, uri, azureEdgeDeviceId, CancellationToken.None);
                var jsonResponse = JObject.Parse(await responseMessage.Content.ReadAsStringAsync());
                payload = jsonResponse["payload"];

                // Checked only after payload is set, so the catch below can report the module's
                // payload rather than the generic HTTP message.
                responseMessage.EnsureSuccessStatusCode();

                // Entries count only when both the type (an enum name or number) and the instance
                // parse. Unparsable entries are dropped.
                foreach (var item in payload)
                {
                    bool tryParse = Enum.TryParse(item["type"].ToString(), out BacnetObjectTypes objectType);
                    bool tryParse2 = uint.TryParse(item["instance"].ToString(), out var instance);
                    if (tryParse)
                    {
                        if (tryParse2)
                        {
                            deviceList.Add(new BacnetObject { Type = objectType, Instance = instance });
                            // ObjectList is assigned only inside the loop, so with no parsable
                            // entries it keeps whatever value the model was constructed with.
                            returnObj.ObjectList = deviceList;
                        }
                    }
                }

                return returnObj;
            }
            catch (Exception e)
            {
                // When no payload was received, for example because the request itself failed, the
                // exception message is used instead.
                returnObj.ObjectList = new List<BacnetObject>();
                returnObj.ErrorMessage = payload?.ToString() ?? e.Message;
                return returnObj;
            }
        }
        
        /// <summary>
        /// Invokes GetObjectPropertyList for one object, identified by device, numeric object type
        /// and instance, and deserializes the payload into the property list.
        /// </summary>
        public async Task<BacnetObjectPropertyModel> GetBacnetObjectPropertyList(string azureEdgeDeviceId, EdgeModuleType moduleType, uint deviceId, BacnetObjectTypes objectType, uint instance)
        {
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }

            var dlJson = new JObject();
            dlJson["methodName"] = "GetObjectPropertyList";

            var pl = new JObject();
            pl["schemaVersion"] = "1.0";
            pl["id"] = $"{moduleType}";
            pl["DeviceId"] = deviceId;
            // The object type is sent as its integer value, while GetDeviceObjectList's reply is
            // parsed from text.
            pl["BacnetObjectType"] = (int)objectType;
            pl["Instance"] = instance;

            dlJson["payload"] = pl;
            string postBody = dlJson.ToString(Newtonsoft.Json.Formatting.Indented);

            JToken payload = null;
            BacnetObjectPropertyModel returnObj = new BacnetObjectPropertyModel(); 

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/{moduleType}/methods?api-version=2020-05-31-preview";

            try
            {
                var responseMessage = await PostUnSafe(postBody, uri, azureEdgeDeviceId, CancellationToken.None);
                var jsonResponse = JObject.Parse(await responseMessage.Content.ReadAsStringAsync());
                payload = jsonResponse["payload"];

                responseMessage.EnsureSuccessStatusCode();

                // Runs only after a successful status, so the payload here is the property list
                // itself rather than an error.
                returnObj.propertyList = JsonConvert.DeserializeObject<IEnumerable<ObjectPropertyDetails>>(payload.ToString());
            }
            catch (Exception e)
            {
                returnObj.propertyList = new List<ObjectPropertyDetails>();
                // Unlike GetBacnetDeviceObjectList, the exception message is not used; without a
                // payload the text is "unknown error".
                returnObj.ErrorMessage = payload?.ToString() ?? "unknown error";
                return returnObj;
            }
            
            return returnObj;
        }

        /// <summary>
        /// Asks the BACnet module to send a WhoIs. The deviceId is passed through unchanged, and -1
        /// is sent when none is given. Any failure returns false.
        /// </summary>
        public async Task<bool> SignalWhoIs(string azureEdgeDeviceId, EdgeModuleType moduleType, int deviceId = -1)
        {
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }
            
            var j = new JObject();
            j["methodName"] = "WhoIs";

            var pl = new JObject();
            pl["schemaVersion"] = "1.0";
            pl["id"] = $"{moduleType}";
            // Stored as a JSON number, so the module receives -1 literally when the default is
            // used.
            pl["DeviceId"] = deviceId;

            j["payload"] = pl;
            string postBody = j.ToString(Newtonsoft.Json.Formatting.Indented);

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/{moduleType}/methods?api-version=2020-05-31-preview";

            try
            {
                await Post(postBody, uri, azureEdgeDeviceId, CancellationToken.None);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the BACnet module to write a value to an object's present value. It returns (true,
        /// "") on success, and otherwise false with the module's payload text, the exception
        /// message, or an empty string.
        /// </summary>
        public async Task<(bool success, string message)> WritePresentValue(string azureEdgeDeviceId,  EdgeModuleType moduleType, uint deviceId, BacnetObjectTypes objectType, uint instance, string value)
        {
            if (string.IsNullOrWhiteSpace(_sasToken))
            {
                throw new Exception("ERROR: IotHubApiClient sasToken cannot be empty. Check value of AzureIotHubToken in secrets.");
            }
            
            var j = new JObject();
            j["methodName"] = "WritePresentValue";

            var pl = new JObject();
            pl["schemaVersion"] = "1.0";
            pl["id"] = $"{moduleType}";
            pl["DeviceId"] = deviceId;
            pl["BacnetObjectType"] = (int)objectType;
            pl["Instance"] = instance;
            pl["Value"] = value;

            j["payload"] = pl;
            string postBody = j.ToString(Newtonsoft.Json.Formatting.Indented);

            HttpResponseMessage responseMessage = null;

            // call into Azure
            string uri = $"{_baseUri}twins/{azureEdgeDeviceId}/modules/{moduleType}/methods?api-version=2020-05-31-preview";

            try
            {
                // Kept outside the status check so that a failed request still leaves the response
                // available to read in the catch.
                responseMessage = await PostUnSafe(postBody, uri, azureEdgeDeviceId, CancellationToken.None);
                responseMessage.EnsureSuccessStatusCode();
            }
            catch (Exception e)
            {
                // A null response means the POST itself threw, so there is no module reply to read
                // and the exception message is returned.
                if (responseMessage == null) return (false, e.Message);

                // The catch reads the body only for error statuses. A successful call returns
                // before any body parsing.
                var responseString = await responseMessage.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(responseString)) return (false, "");
                
                // An error body that is not JSON makes Parse throw from inside the catch, so that
                // exception reaches the caller.
                var jsonResponse = JObject.Parse(responseString);
                var payload = jsonResponse["payload"] != null ? jsonResponse["payload"].ToString() : "unknown error";
                return (false, payload);
            }

            return (true, "");
        }
        
        /// <summary>
        /// Convenience overload that takes the device id, customer and time zone from the container
        /// and drops the resulting ring string.
        /// </summary>
        public async Task SetDeploymentTags(Container container, string userName, AzureIotEdgeProduct product, AzureIotEdgeDeploymentRing deploymentRing)
        {
            await SetDeploymentTags(container.AzureEdgeDeviceId, container.Customer, userName, container.TimeZoneId, product, deploymentRing);
        }

        /// <summary>
        /// Computes the CustomerSite tag and the ring string, writes the full tag set through
        /// setDeviceTags and returns the ring string it chose. That string may be a randomly picked
        /// segment for Canary or Public.
        /// </summary>
        public async Task<string> SetDeploymentTags(string azureEdgeDeviceId, Customer customer, string userName, string timeZone, AzureIotEdgeProduct product, AzureIotEdgeDeploymentRing deploymentRing)
        {
            // For example, a regular organization named "North Wing" whose domain name is "Main
            // Site" gives orgDomainName "mainsite", and CustomerSite is built below as
            // "mainsite-northwing".
            var orgDomainName = customer.Organization.Domain?.Name.Replace(" ", "").ToLower();
            var orgName = customer.Organization.Name; 

            // Partner organizations swap roles: the organization name becomes the prefix and the
            // user name becomes the site. For example, partner "Blue Team" with user "Installer1"
            // gives "blue team-installer1", because spaces are removed only from orgName.
            if (customer.Organization.IsPartnerOrganization)
            {
                orgDomainName = customer.Organization.Name.ToLower();
                orgName = userName.ToLower();
            }
            
            // Without a domain name, CustomerSite is just the condensed organization or user name,
            // with no prefix and no dash.
            string customerSite = orgName.Replace(" ", "").ToLower();
            if (!string.IsNullOrWhiteSpace(orgDomainName))
            {
                customerSite = $"{orgDomainName}-{customerSite}";
            }

            // Any ring not handled below, such as None, writes "none", which
            // convertDeploymentRingToStage turns into stage 999.
            string deploymentRingValue = "none";
            switch (deploymentRing)
            {
                case AzureIotEdgeDeploymentRing.Debug:
                    deploymentRingValue = "debug";
                    break;
                case AzureIotEdgeDeploymentRing.QA:
                    deploymentRingValue = "qa";
                    break;
                case AzureIotEdgeDeploymentRing.Beta:
                    deploymentRingValue = "canary-10";
                    break;
                case AzureIotEdgeDeploymentRing.Canary:
                    // Canary and Public need the device's current tags, so these cases make an
                    // extra GET before the patch. A device that already has a segment of the same
                    // ring keeps it.
                    deploymentRingValue = await getCanaryDeploymentRing(azureEdgeDeviceId, product);
                    break;
                case AzureIotEdgeDeploymentRing.Public:
                    deploymentRingValue = await getPublicDeploymentRing(azureEdgeDeviceId, product);
                    break;
            }

            // The tag patch happens after the ring is decided, so the returned string always
            // matches what was written.
            await setDeviceTags(azureEdgeDeviceId, product, customerSite, deploymentRingValue, timeZone);

            return deploymentRingValue;
        }

        /// <summary>
        /// Picks canary-50 or canary-100 for the product's ring tag. An existing canary-50 or
        /// canary-100 value is kept, so re-saving a device does not move it. Otherwise each is
        /// chosen with equal chance.
        /// </summary>
        private async Task<string> getCanaryDeploymentRing(string deviceId, AzureIotEdgeProduct product)
        {
            // fetch this since based on product we should use existing tag value
            var deviceTags = await GetDeviceTags(deviceId);
            var existingDeploymentRing = getDeploymentRing(product, deviceTags);
            // Only the tag of the given product is consulted. A device moving from Mstp canary-50
            // to Assistant therefore gets a new random segment.
            if (existingDeploymentRing == "canary-50" || existingDeploymentRing == "canary-100")
            {
                //use existing value
                return existingDeploymentRing;
            }
            
            //otherwise use random
            return _random.NextDouble() < 0.5 ? "canary-50" : "canary-100";
        }
        
        /// <summary>
        /// Maps a product to its own ring tag. None and other unlisted products give null, which
        /// makes both callers pick a random segment.
        /// </summary>
        private static string getDeploymentRing(AzureIotEdgeProduct product, DeviceTwin.Tags deviceTags)
        {
            string deploymentRing = null;
            switch (product)
            {
                case AzureIotEdgeProduct.Assistant: // standard
                    deploymentRing = deviceTags?.DeploymentRing;
                    break;
                case AzureIotEdgeProduct.BacnetMstp:
                    deploymentRing = deviceTags?.MstpDeploymentRing;
                    break;
                case AzureIotEdgeProduct.RevPi:
                    deploymentRing = deviceTags?.RevPiDeploymentRing;
                    break;
                case AzureIotEdgeProduct.Returns:
                    deploymentRing = deviceTags?.RoomDeploymentRing;
                    break;
            }

            return deploymentRing;
        }
        
        /// <summary>
        /// Keeps an existing public-20, public-60 or public-100 value. Otherwise it draws a segment
        /// with weights 20%, 40% and 40%.
        /// </summary>
        private async Task<string> getPublicDeploymentRing(string deviceId, AzureIotEdgeProduct product)
        {
            // fetch this since based on product we should use existing tag value
            var deviceTags = await GetDeviceTags(deviceId);
            var existingDeploymentRing = getDeploymentRing(product, deviceTags);
            // Exact lowercase match, so a tag stored as "Public-60" would not count as existing
            // and would be re-rolled.
            if (existingDeploymentRing == "public-20" || existingDeploymentRing == "public-60" || existingDeploymentRing == "public-100")
            {
                //use existing value
                return existingDeploymentRing;
            }
            
            //otherwise use random
            var roll = _random.NextDouble();
            // Thresholds are cumulative. For example, a roll of 0.15 gives public-20, 0.45 gives
            // public-60 and 0.8 gives public-100.
            if (roll < 0.2f)
            {
                return "public-20";
            }
            if (roll < 0.6f)
            {
                return "public-60";
            }
            else
            {
                return "public-100";
            }
        }

        /// <summary>
        /// Builds a client for one request: the shared handler, the hub address, the timeout of the
        /// base class's client, the Accept header and a freshly generated SharedAccessSignature.
        /// Because a token is generated per client, tokens are never cached or reused across calls.
        /// </summary>
        private HttpClient getNewClient(string mediaType, string azureEdgeDeviceId = "")
        {
            // Passing false for disposeHandler keeps the shared _messageHandler alive when an
            // individual client is disposed or collected.
            var client = new HttpClient(_messageHandler, false) { BaseAddress = _baseUri, Timeout = _webServiceClient.Timeout };
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType));

            var sasToken = IotHubSasToken.GenerateSasToken(
                _baseUri.ToString().Replace("https://", "") + "devices/" + azureEdgeDeviceId,
                _sasToken,
                _hubPolicy,
                3600
            );

            // The token goes in the Authorization header under the SharedAccessSignature scheme
            // that IoT Hub expects.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("SharedAccessSignature", sasToken);

            return client;
        }
        
        /// <summary>
        /// Writes a complete tag set for a device. It clears the eight solution tags, sets site,
        /// time zone, product name and stage, and fills exactly one product ring tag while clearing
        /// the other three.
        /// </summary>
        private async Task setDeviceTags(string azureEdgeDeviceId, AzureIotEdgeProduct product, string customerSite, string deploymentRing, string timeZone)
        {
            // reset all product specific tags since device can change products
            var updatedTags = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("QaProdControllerSolution", null),
                new KeyValuePair<string, object>("QaProdMstpControllerSolution", null),
                new KeyValuePair<string, object>("QaProdRevPiControllerSolution", null),
                new KeyValuePair<string, object>("QaProdRoomControllerSolution", null),
                new KeyValuePair<string, object>("ProdControllerSolution", null),
                new KeyValuePair<string, object>("ProdMstpControllerSolution", null),
                new KeyValuePair<string, object>("ProdRevPiControllerSolution", null),
                new KeyValuePair<string, object>("ProdRoomControllerSolution", null),
                new KeyValuePair<string, object>("CustomerSite", customerSite),
                new KeyValuePair<string, object>("TimeZone", timeZone),
                new KeyValuePair<string, object>("AzureIotEdgeProduct", ExtendAzureIotEdgeProduct.GetName(product)),
                new KeyValuePair<string, object>("Stage", convertDeploymentRingToStage(deploymentRing))
            };
            
            // if debug, we don't want publish to set a version number
            if (deploymentRing == "debug")
            {
                // Clearing Version for debug means GetProductDeployment will report "0.0" for the
                // device until a Version tag is set again.
                updatedTags.Add(new KeyValuePair<string, object>("Version", null));
            }
            
            // A product not matched here, such as None, leaves all four ring tags unchanged, while
            // the other tags above are still written.
            switch (product)
            {
                case AzureIotEdgeProduct.Assistant: // standard
                    updatedTags.Add(new KeyValuePair<string, object>("DeploymentRing", deploymentRing));
                    updatedTags.Add(new KeyValuePair<string, object>("MstpDeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("RevPiDeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("RoomDeploymentRing", null));
                    break;
                case AzureIotEdgeProduct.BacnetMstp:
                    updatedTags.Add(new KeyValuePair<string, object>("DeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("MstpDeploymentRing", deploymentRing));
                    updatedTags.Add(new KeyValuePair<string, object>("RevPiDeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("RoomDeploymentRing", null));
                    break;
                case AzureIotEdgeProduct.RevPi:
                    updatedTags.Add(new KeyValuePair<string, object>("DeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("MstpDeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("RevPiDeploymentRing", deploymentRing));
                    updatedTags.Add(new KeyValuePair<string, object>("RoomDeploymentRing", null));
                    break;
                case AzureIotEdgeProduct.Returns:
                    updatedTags.Add(new KeyValuePair<string, object>("DeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("MstpDeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("RevPiDeploymentRing", null));
                    updatedTags.Add(new KeyValuePair<string, object>("RoomDeploymentRing", deploymentRing));
                    break;
            }
            
            // Everything goes in one patch, so the cleared and new values are sent together in a
            // single request.
            await PatchDeviceTags(azureEdgeDeviceId, updatedTags);
        }

        /// <summary>
        /// Maps a ring string to the numeric Stage tag: qa 1, beta or canary-10 2, canary-50 3,
        /// canary-100 4, public-20 5, public-60 6, public-100 7, debug 99. For example, "canary-50"
        /// gives 3.
        /// </summary>
        public int convertDeploymentRingToStage(string deploymentRing)
        {
            // Anything unrecognised, including "none", null or mixed case, keeps 999.
            var convertedStage = 999;
            switch (deploymentRing)
            {
                case "debug":
                    convertedStage = 99;
                    break;
                case "qa":
                    convertedStage = 1;
                    break;
                case "beta":
                case "canary-10":
                    convertedStage = 2;
                    break;
                case "canary-50":
                    convertedStage = 3;
                    break;
                case "canary-100":
                    convertedStage = 4;
                    break;
                case "public-20":
                    convertedStage = 5;
                    break;
                case "public-60":
                    convertedStage = 6;
                    break;
                case "public-100":
                    convertedStage = 7;
                    break;
            }
            return convertedStage;
        }

        /// <summary>
        /// Derives product and ring from tags by taking the first filled ring tag in the order
        /// DeploymentRing, Mstp, RevPi, Room. The value is lowercased. If all are blank the result
        /// is None and null.
        /// </summary>
        private static void extractDeviceTagObjects(DeviceTwin.Tags oldTags, out string deploymentRingValue, out AzureIotEdgeProduct product)
        {
            // Defaults are set first because out parameters must be assigned before any return.
            deploymentRingValue = null;
            product = AzureIotEdgeProduct.None;
            
            // old assistant does not have any tags
            if (oldTags == null)
            {
                // A missing tag object is treated as an Assistant in the debug ring.
                product = AzureIotEdgeProduct.Assistant;
                deploymentRingValue = "debug";
                return;
            }
            
            // check the deployment ring tags for a fit
            if (!string.IsNullOrWhiteSpace(oldTags.DeploymentRing))
            {
                // Order decides ties: if a device somehow has several ring tags, the standard one
                // wins. For example, a blank DeploymentRing with MstpDeploymentRing "Public-60"
                // gives BacnetMstp and "public-60".
                product = AzureIotEdgeProduct.Assistant;
                deploymentRingValue = oldTags.DeploymentRing?.ToLower();
                return;
            }
            if (!string.IsNullOrWhiteSpace(oldTags.MstpDeploymentRing))
            {
                product = AzureIotEdgeProduct.BacnetMstp;
                deploymentRingValue = oldTags.MstpDeploymentRing?.ToLower();
                return;
            }
            if (!string.IsNullOrWhiteSpace(oldTags.RevPiDeploymentRing))
            {
                product = AzureIotEdgeProduct.RevPi;
                deploymentRingValue = oldTags.RevPiDeploymentRing?.ToLower();
                return;
            }
            if (!string.IsNullOrWhiteSpace(oldTags.RoomDeploymentRing))
            {
                product = AzureIotEdgeProduct.Returns;
                deploymentRingValue = oldTags.RoomDeploymentRing?.ToLower();
                return;
            }
        }
    }
}
