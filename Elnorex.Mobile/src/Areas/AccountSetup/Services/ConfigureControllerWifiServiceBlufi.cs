/*
 * Adapts the currently selected BluFi device to the controller Wi-Fi setup interface. Every method
 * looks up the device again through GetCurrentDevice, so results follow whatever device the BluFi
 * service holds at call time, and no scan results or keys are kept here. With no service or no
 * device selected, queries return null, false or an empty list, while ConfigureAccessPoint throws.
 */
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public class ConfigureControllerWifiServiceBlufi : IConfigureControllerWifiService
    {
        private readonly IBlufiService _blufiService;

        public ConfigureControllerWifiServiceBlufi(IBlufiService blufiService)
        {
            _blufiService = blufiService;
        }

        public bool IsBlufi => true;

        public async Task ConfigureAccessPoint(string ssid, string password)
        {
            // Both a missing device and a false result from ConfigureWifi surface as exceptions,
            // so callers see success only as the task completing.
            var device = GetCurrentDevice();
            if (device == null)
                throw new Exception("Failed to select the device");

            if (!await device.ConfigureWifi(ssid, password))
                throw new Exception("Failed to configure the device");
        }

        public async Task<string> GetDeviceId()
        {
            return await Task.FromResult(GetCurrentDevice()?.SerialNumber?.ToLower());
        }

        public async Task<bool> GetPublicKey()
        {
            // No key is fetched here; the result only reports whether a device is selected.
            return await Task.FromResult(GetCurrentDevice() != null);
        }

        public string GetSecurityType(string ssid)
        {
            return null;
        }

        public async Task<bool> IsConnected()
        {
            return await Task.FromResult(GetCurrentDevice()?.IsConnected ?? false);
        }

        public async Task<IEnumerable<string>> RefreshAccessPoints()
        {
            var ssids = new List<string>();
            var device = GetCurrentDevice();
            if (device != null)
            {
                var results = await device.ScanForSSIDs();
                if (results != null)
                {
                    ssids.AddRange(results);
                }
            }
            return ssids;
        }

        private IBlufiDevice GetCurrentDevice()
        {
            if (_blufiService == null)
                return null;
            var device = _blufiService.CurrentDevice;
            if (device == null)
                return null;
            return device;
        }
    }
}
