/*
 * A single shared HTTP client builds relative URLs for controller, module and container lookups
 * and passes them to the WebServiceClient base methods GetResponseBytes and GetResponse<T>.
 * Instance creates that object lazily under a lock and hands the same one to every caller.
 * AccessToken reads and writes the base Authorization value, so a token set through one reference
 * is seen by all holders of the instance.
 */
using Elnorex.Models.Api;
using Elnorex.Services.WebServices;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Elnorex.Services.DeviceApi
{
    public class DeviceApiClient : WebServiceClient, IDeviceApiClient
    {
        /// <summary>
        /// Holds the one instance; stays null until Instance is first called.
        /// </summary>
        private static DeviceApiClient _client;

        /// <summary>
        /// Guards creation of _client so concurrent first calls cannot build two clients.
        /// </summary>
        private static object _lock = new object();

        private DeviceApiClient(Uri baseUri, int timeout)
          : base(baseUri, null, timeout, null)
        {
        }

        public string AccessToken
        {
            get
            {
                return Authorization;
            }
            set
            {
                Authorization = value;
            }
        }

        /// <summary>
        /// Only the first call's baseUri and timeout are used; later calls get the existing client
        /// and their arguments are ignored.
        /// </summary>
        public static IDeviceApiClient Instance(Uri baseUri, int timeout = 10000)
        {
            if (_client == null)
            {
                lock (_lock)
                {
                    // Re-checked inside the lock because two threads may both see null above, and
                    // only the first one in should construct.
                    if (_client == null)
                        _client = new DeviceApiClient(baseUri, timeout);
                }
            }
            return _client;
        }

        public async Task<byte[]> GetFlatBuffersControllerBytes(string deviceId, int version)
        {
            // The version parameter is added only above 1, so 1, 0 or negative all omit it;
            // version 3 for id "abc" gives
            // "/api/FlatBuffersControllers/abc/?version=3&disableIpAddressCapture=true".
            var url = version > 1 ? 
                $"/api/FlatBuffersControllers/{deviceId}/?version={version}&disableIpAddressCapture=true" :
                $"/api/FlatBuffersControllers/{deviceId}/?disableIpAddressCapture=true";
            return await GetResponseBytes(url, default(CancellationToken), 0);
        }

        public async Task<byte[]> GetFlatBuffersModuleBytes(string serialNumber, string deviceId, byte version)
        {
            return await GetResponseBytes($"/api/FlatBuffersModules/{serialNumber}/?deviceId={deviceId}&version={version}", default(CancellationToken), 0);
        }

        public async Task<ParticleContainer> GetParticleContainer(string deviceId)
        {
            return await GetResponse<ParticleContainer>($"/api/ParticleContainers/{deviceId}", 0, default(CancellationToken), false, false);
        }

        public async Task<ParticleModule> GetParticleModule(string serialNumber)
        {
            return await GetResponse<ParticleModule>($"/api/ParticleModules/{serialNumber}", 0, default(CancellationToken), false, false);
        }

        public async Task<ParticleModuleGroup> GetParticleModuleGroup(string serialNumber)
        {
            return await GetResponse<ParticleModuleGroup>($"/api/ParticleModulesGroups/{serialNumber}", 0, default(CancellationToken), false, false);
        }

        public async Task<IEnumerable<string>> GetUnregisteredModules(IEnumerable<string> serialNumbers)
        {
            // Serial numbers become one comma-joined query value, so ["A1","B2"] sends
            // "serialNumbers=A1,B2" and an empty sequence sends "serialNumbers=".
            return await GetResponse<IEnumerable<string>>($"/api/UnregisteredModules/?serialNumbers=" + string.Join(",", serialNumbers), 0, default(CancellationToken), false, false);
        }
    }
}
