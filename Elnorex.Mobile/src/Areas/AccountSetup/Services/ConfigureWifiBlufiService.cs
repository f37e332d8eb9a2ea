/*
 * Reaches a controller over Bluetooth (BluFi) instead of its Wi-Fi setup network: "connecting to
 * the access point" connects the BluFi device the user picked (the app's current BluFi device),
 * its network list is the one the controller scans, and disconnecting drops the Bluetooth link.
 * The phone's own Wi-Fi plays no part, so it never counts as disabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Exceptions;
using Elnorex.Mobile.Services;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public class ConfigureWifiBlufiService : IConfigureWifiService
    {
        public bool IsWifiEnabled => true;

        private static IBlufiDevice currentDevice => App.BlufiService?.CurrentDevice;

        public async Task ConnectToAccessPoint(string ssid)
        {
            var device = currentDevice;
            if (device == null)
                throw new ConfigureWifiException("No Bluetooth device was selected for " + ssid + ".");

            if (!device.IsConnected && !await device.Connect())
                throw new ConfigureWifiException("Unable to connect to " + ssid + "; please try again.");
        }

        public async Task<IEnumerable<string>> GetSsids()
        {
            var device = currentDevice;
            if (device == null)
                return Enumerable.Empty<string>();

            return await device.ScanForSSIDs() ?? Enumerable.Empty<string>();
        }

        public void DisconnectFromController()
        {
            currentDevice?.Disconnect();
        }
    }
}
