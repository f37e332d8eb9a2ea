/*
 * Configures controller Wi-Fi over a TCP connection to the device's soft access point.
 * RefreshAccessPoints caches scan entries by SSID and GetPublicKey stores the whole key response.
 * ConfigureAccessPoint needs both: it passes the scan entry, the plain password and the key
 * response to the TCP client, then asks the controller to connect and disconnects the phone.
 */
using Elnorex.Services.ParticleSoftAp;
using Particle.Setup.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public class ConfigureControllerWifiServiceTcp : IConfigureControllerWifiService
    {
        private readonly IConfigureWifiService _configureWifiService;
        private readonly ISoftApTcpClient _softApTcpClient;
        private readonly Dictionary<string, SoftAPScanAP> _accessPoints = new Dictionary<string, SoftAPScanAP>();

        private SoftAPPublicKey _publicKeyResponse;
        public bool IsBlufi => false;

        public ConfigureControllerWifiServiceTcp(IConfigureWifiService configureWifiService = null,
            ISoftApTcpClient softApTcpClientClient = null)
        {
            _configureWifiService = configureWifiService;
            _softApTcpClient = softApTcpClientClient ?? new SoftApTcpClient(Elnorex.Mobile.App.TcpClientWrapper);
        }

        public async Task ConfigureAccessPoint(string ssid, string password)
        {
            // Throws KeyNotFoundException when the SSID is missing from the latest scan.
            var accessPoint = _accessPoints[ssid];
            await _softApTcpClient.PostConfigureAp(0, accessPoint, password, _publicKeyResponse);
            await _softApTcpClient.PostConnectAp(0);
            _configureWifiService?.DisconnectFromController();
        }

        public async Task<string> GetDeviceId()
        {
            return (await _softApTcpClient.GetDeviceId()).Id?
                .ToLower();
        }

        public async Task<bool> GetPublicKey()
        {
            _publicKeyResponse = await _softApTcpClient.GetPublicKey();
            // The response is stored even when its code is non-zero, replacing any earlier key.
            return _publicKeyResponse.ResponseCode == 0;
        }

        public string GetSecurityType(string ssid)
        {
            // Unknown SSIDs give an empty string rather than an exception.
            if (_accessPoints.ContainsKey(ssid))
                return _accessPoints[ssid].Security.ToString();
            return "";
        }

        public async Task<bool> IsConnected()
        {
            try
            {
                // Reports true only when the device id comes back exactly 24 characters long; a
                // null id or any exception gives false.
                return (await _softApTcpClient.GetDeviceId()).Id?.Length == 24;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<IEnumerable<string>> RefreshAccessPoints()
        {
            var accessPoints = await _softApTcpClient.GetAvailableAccessPoints();
            _accessPoints.Clear();
            foreach (var ap in accessPoints)
            {
                // The first entry wins for duplicate SSIDs, and names are returned in sorted
                // order.
                if (!_accessPoints.ContainsKey(ap.SSID))
                    _accessPoints.Add(ap.SSID, ap);
            }
            return _accessPoints.Keys.OrderBy(s => s);
        }
    }
}
