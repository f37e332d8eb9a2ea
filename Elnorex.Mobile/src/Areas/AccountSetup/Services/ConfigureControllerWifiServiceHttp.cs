/*
 * Configures controller Wi-Fi over HTTP against the device's soft access point.
 * RefreshAccessPoints fills the SSID-keyed scan map and GetPublicKey stores the key bytes;
 * ConfigureAccessPoint reads both, so both calls must have run first, with the chosen SSID present
 * in the latest scan. The password is RSA-encrypted and sent as hex. The controller is then told
 * to connect, and the phone disconnects from it.
 */
using Elnorex.Services.SoftAp;
using Elnorex.Services.SoftAp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public class ConfigureControllerWifiServiceHttp : IConfigureControllerWifiService
    {
        private readonly IConfigureWifiService _configureWifiService;
        private readonly ISoftApWebServiceClient _softApWebService;
        private readonly Dictionary<string, Scan> _accessPoints = new Dictionary<string, Scan>();

        private byte[] _publicKeyBytes;
        public bool IsBlufi => false;

        public ConfigureControllerWifiServiceHttp(IConfigureWifiService configureWifiService = null,
            ISoftApWebServiceClient softApWebServiceClient = null)
        {
            _configureWifiService = configureWifiService;
            _softApWebService = softApWebServiceClient ?? SoftApWebServiceClient.Instance(Elnorex.Mobile.ApplicationSettings.SoftApUri, null, 10000);
        }

        public async Task ConfigureAccessPoint(string ssid, string password)
        {
            // Throws KeyNotFoundException if ssid was not in the last RefreshAccessPoints result;
            // security type and channel come from that scan entry, not from the caller.
            var accessPoint = _accessPoints[ssid];
            var encryptedPasswordString = RsaEncrypter.ByteArrayToHexString(RsaEncrypter.EncryptString(password, _publicKeyBytes));
            var configureAPRequest = new ConfigureApRequest
            {
                ssid = accessPoint.ssid,
                pwd = encryptedPasswordString,
                sec = accessPoint.sec,
                ch = accessPoint.ch
            };

            // Configure is posted before connect, and the Wi-Fi link to the controller is dropped
            // only after both requests complete.
            await _softApWebService.PostConfigureAp(configureAPRequest);
            await _softApWebService.PostConnectAp(new ConnectApRequest());
            _configureWifiService?.DisconnectFromController();
        }

        public async Task<string> GetDeviceId()
        {
            return (await _softApWebService.GetDeviceId()).id?
                .ToLower();
        }

        public async Task<bool> GetPublicKey()
        {
            var publicKeyResponse = await _softApWebService.GetPublicKey();
            // A non-zero response code leaves any earlier key bytes in place and reports failure.
            if (publicKeyResponse.r != 0)
                return false;
            _publicKeyBytes = RsaEncrypter.HexStringToByteArray(publicKeyResponse.b);
            return true;
        }

        public string GetSecurityType(string ssid)
        {
            return _accessPoints[ssid].sec.ToString();
        }

        public async Task<bool> IsConnected()
        {
            try 
            {
                // Any exception, such as an unreachable soft AP, counts as not connected.
                return (await _softApWebService.GetHello()).StartsWith("Soft AP Setup");
            }
            catch (Exception)
            {
                return false;
            }

        }

        public async Task<IEnumerable<string>> RefreshAccessPoints()
        {
            var accessPoints = await _softApWebService.GetAvailableAccessPoints();
            // The map is rebuilt on each scan. When an SSID appears more than once, the first
            // entry is kept, and the names come back sorted.
            _accessPoints.Clear();
            foreach (var ap in accessPoints)
            {
                if (!_accessPoints.ContainsKey(ap.ssid))
                    _accessPoints.Add(ap.ssid, ap);
            }
            return _accessPoints.Keys.OrderBy(s => s);
        }
    }
}
