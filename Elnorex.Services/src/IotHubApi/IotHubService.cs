/*
 * Reads version data for IoT Hub devices and edge modules through an IIotHubApiClient and builds
 * shared access signature strings. GenerateSasToken signs the URL-encoded resource URI plus an
 * expiry time with HMAC-SHA256 and formats the sr, sig, se and optional skn fields. IotHubService
 * takes the version from an edge module's image tag and compares it to a minimum. It also returns
 * the desired and reported ESP firmware versions from the device twin.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Elnorex.Common;
using Elnorex.Models.Farm;
using Elnorex.Models.Notifications;
using Elnorex.Models.Operational;
using Elnorex.Services.IotHubApi.Models;
using Elnorex.Services.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Tuple = System.Tuple;

namespace Elnorex.Services.IotHubApi
{
    class IotHubSasToken
    {
        public static string GenerateSasToken(string resourceUri, string key, string policyName, int expiryInSeconds = 3600)
        {
            // Add expiryInSeconds to the current Unix time and concatenate the URL-encoded resource URI and the expiration, separated by a newline character.
            var fromEpochStart = DateTime.UtcNow - new DateTime(1970, 1, 1);
            // Expiry is whole seconds since 1970 UTC plus the lifetime; at 1,000,000 seconds with
            // the default 3600 it is "1003600", and this same string is both signed and sent as
            // se.
            var expiry = Convert.ToString((int)fromEpochStart.TotalSeconds + expiryInSeconds);

            string encoded = $"{WebUtility.UrlEncode(resourceUri)}\n{expiry}";

            // Create the hash keyed with the decoded key
            var signature = PCLCrypto.WinRTCrypto.
                MacAlgorithmProvider.
                OpenAlgorithm(PCLCrypto.MacAlgorithm.HmacSha256).
                CreateHash(Convert.FromBase64String(key));

            // Compute the signature, HMAC-SHA256 
            signature.Append(System.Text.Encoding.UTF8.GetBytes(encoded));
            // GetValueAndReset returns the finished MAC bytes, which are then Base64-encoded and
            // later URL-encoded again for the sig field.
            var sig = Convert.ToBase64String(signature.GetValueAndReset());

            // Insert the values into the token string. 
            var sasToken = string.Format(
                CultureInfo.InvariantCulture,
                "sr={0}&sig={1}&se={2}",
                WebUtility.UrlEncode(resourceUri),
                WebUtility.UrlEncode(sig),
                expiry
            );

            // The skn field is appended only for a non-empty policy name.
            if (!string.IsNullOrEmpty(policyName))
            {
                sasToken += $"&skn={policyName}";
            }

            return sasToken;
        }
    }

    public class IotHubService : IIotHubService
    {
        private readonly IIotHubApiClient _iotHubApiClient;

        public IotHubService(IIotHubApiClient iotHubApiClient = null, IConfig config = null)
        {
            // Uses the injected client when one is given, otherwise builds one from config.
            _iotHubApiClient = iotHubApiClient ?? IotHubApiClient.Create(config);
        }
        
        public async Task<Version> GetEdgeModuleVersion(string azureEdgeDeviceId, string moduleName)
        {
            var imageName = await _iotHubApiClient.GetEdgeModuleImageName(azureEdgeDeviceId, moduleName);
            if (imageName == null)
            {
                return null;
            }
            
            // Takes the text after the first colon up to the first hyphen: "repo/mod:1.2.3-arm32"
            // gives "1.2.3". With no colon the indexing throws, and a non-numeric tag makes the
            // Version constructor throw.
            var versionString = imageName.Split(':')[1].Split('-')[0];
            var version = new Version(versionString);
            // A major number of 100 or more is rewritten to 0, so "101.4.2" becomes "0.4.2".
            if( version.Major >= 100 )
            {
                version = new Version(versionString.Replace( version.Major + ".", "0." ) );
            }
            return version;
        }

        public async Task<Tuple<int?, int?>> GetEspFirmwareVersion(string deviceId)
        {
            // The ring returned beside the twin is not used here.
            var (deviceTwin, ring) = await _iotHubApiClient.GetEspDeviceDetails(deviceId, null);
            // A null twin or missing firmware section gives null for that entry instead of
            // throwing.
            var desired = deviceTwin?.properties.desired.firmware?.version;
            var current = deviceTwin?.properties.reported.firmware?.version;
            return new Tuple<int?, int?>(desired, current);
        }

        public async Task<bool> HasEdgeModuleVersion(string azureEdgeDeviceId, string moduleName, string minimumVersion)
        {
            // A null device id returns false without calling the API.
            if (azureEdgeDeviceId == null)
            {
                return false;
            }

            try
            {
                var version = await GetEdgeModuleVersion(azureEdgeDeviceId, moduleName);
                // A null version from a missing image name, or any parse or call failure, ends in
                // the catch and gives false. Otherwise "1.2.3" meets a minimum of "1.2" because
                // the comparison is >= 0.
                return version.CompareTo(new Version(minimumVersion)) >= 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
