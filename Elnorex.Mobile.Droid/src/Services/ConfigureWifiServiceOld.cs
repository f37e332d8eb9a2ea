/*
 * Connects to an access point on older Android by saving an open WifiConfiguration, enabling it
 * and binding the process to it. ConnectToAccessPoint records the quoted SSID and which other
 * saved networks were enabled. DisconnectFromController uses that state to remove the added
 * network and re-enable those networks, so it must follow a connect on the same instance.
 */
using Android.Content;
using Android.Net.Wifi;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Exceptions;
using Java.Net;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Droid.Services
{
    class ConfigureWifiServiceOld : ConfigureWifiServiceBase
    {
        private string _particleSsid;

        readonly List<string> _enabledSsids = new List<string>();

        public ConfigureWifiServiceOld() : base()
        {
        }

        public override async Task ConnectToAccessPoint(string ssid)
        {
            // Quotes the SSID once, matching how saved configurations store it, and keeps it for
            // the disconnect, e.g. MyAP becomes "MyAP" with the quotes included.
            this._particleSsid = ssid = "\"" + ssid + "\"";
            var context = global::Android.App.Application.Context;
            var wifiManager = context.GetSystemService(Context.WifiService) as WifiManager;
            WifiConfiguration particleConfig = null;
            // Cleared before the early return, so a list from a previous connect never reaches the
            // next disconnect.
            _enabledSsids.Clear();
            if (wifiManager == null)
                return;

            // Records the matching saved network and every other one that is currently enabled,
            // because enabling the target with disableOthers set disables the rest.
            foreach (var network in wifiManager.ConfiguredNetworks)
            {
                if (network.Ssid == ssid)
                    particleConfig = network;
                else if (network.StatusField == WifiStatus.Enabled)
                    _enabledSsids.Add(network.Ssid);
            }

            var networkId = particleConfig?.NetworkId;
            if (networkId == null)
            {
                // Add config for Dortadex AP, configured to completely ignore security
                var particleConfiguration = new WifiConfiguration
                {
                    Ssid = ssid
                };
                // Key management NONE makes this an open network with no password.
                particleConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.None);

                networkId = wifiManager.AddNetwork(particleConfiguration);
                // AddNetwork returns -1 when the configuration is rejected.
                if (networkId == -1)
                    throw new ConfigureWifiException("Add network " + ssid + " failed");
                wifiManager.SaveConfiguration();
            }
            else if (networkId == wifiManager.ConnectionInfo.NetworkId)
            {
                // Already on this network, so only the process binding is needed.
                bindProcessToNetwork();
                return;
            }

            // Connect to the Dortadex AP, even if currently connected to something else
            // Congfigured per https://developer.xamarin.com/recipes/android/connectivity/wi-fi/connect_to_a_wi-fi_network/
            var enableNetworkSucceeded = enableWifiNetwork(wifiManager, networkId);
            // Gives the switch one second. If the connection still reports a different network,
            // the enable is retried directly and its result replaces the first one.
            await Task.Delay(1000);
            if (networkId != wifiManager.ConnectionInfo.NetworkId)
                enableNetworkSucceeded = wifiManager.EnableNetwork(networkId.Value, true);

            if (!enableNetworkSucceeded)
                throw new ConfigureWifiException("Connect to network " + ssid + " failed");
            bindProcessToNetwork();
        }

        public override void DisconnectFromController()
        {
            // Unbinds before disconnecting so process traffic is released from the access point
            // first.
            unbindProcessFromNetwork();
            if (Android.App.Application.Context.GetSystemService(Context.WifiService) is WifiManager wifiManager)
            {
                wifiManager.Disconnect();

                // Removes the added access point. Each network recorded as enabled that is now
                // disabled is re-enabled without disabling others, and Reconnect then lets the
                // system choose.
                foreach (var network in wifiManager.ConfiguredNetworks)
                {
                    if (network.Ssid == _particleSsid)
                        wifiManager.RemoveNetwork(network.NetworkId);
                    else if (this._enabledSsids.Contains(network.Ssid) && network.StatusField == WifiStatus.Disabled)
                        wifiManager.EnableNetwork(network.NetworkId, false);
                }

                wifiManager.Reconnect();
            }
        }

        /// <summary>
        /// Disconnects, enables the given network while disabling all others, then reconnects. A
        /// null id skips the enable and returns false, but the disconnect and reconnect still
        /// happen.
        /// </summary>
        private static bool enableWifiNetwork(WifiManager wifiManager, int? networkId)
        {
            wifiManager.Disconnect();
            var res = networkId is int num && wifiManager.EnableNetwork(num, true);
            wifiManager.Reconnect();
            return res;
        }
    }
}
