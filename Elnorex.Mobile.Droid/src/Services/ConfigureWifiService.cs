/*
 * Joins a named access point on newer Android through a network request, without saving a Wi-Fi
 * configuration, and binds the process to that network. ConnectToAccessPoint requests the network
 * with one shared NetworkCallback. It then polls a tri-state flag that the callback's lambdas set:
 * null while waiting, true once the network is available and bound, false when the system reports
 * it unavailable. DisconnectFromController unbinds the process and unregisters that callback, so
 * the two calls work as a pair on the same instance.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Exceptions;
using System;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Droid.Services
{
    class ConfigureWifiService : ConfigureWifiServiceBase
    {
        /// <summary>
        /// Null means a request is pending, true means the requested network came up, and false
        /// means the system reported it unavailable.
        /// </summary>
        private bool? _networkConnected;
        /// <summary>
        /// Records whether _networkCallback is currently registered, so the one shared callback is
        /// unregistered before it is requested again and is unregistered only when it is
        /// registered.
        /// </summary>
        private bool _networkCallbackRegistered;

        public ConfigureWifiService() : base()
        {
            this._networkCallback = new NetworkCallback
            {
                NetworkAvailable = (n) =>
                {
                    // Binding happens before the flag is set, so process traffic already goes over
                    // the new link by the time the waiting connect call resumes.
                    bindProcessToNetwork();
                    this._networkConnected = true;
                },
                NetworkUnavailable = () =>
                {
                    this._networkConnected = false;
                },
            };
        }

        private readonly NetworkCallback _networkCallback;

        public override async Task ConnectToAccessPoint(string ssid)
        {
            if (Android.App.Application.Context.GetSystemService(Context.WifiService) is WifiManager wifiManager)
            {
                WifiConfiguration particleConfig = null;
                foreach (var network in wifiManager.ConfiguredNetworks)
                {
                    // Saved configurations store SSIDs wrapped in double quotes, so the bare name
                    // is quoted before comparing. If several entries match, the last one wins.
                    if (network.Ssid == "\"" + ssid + "\"")
                        particleConfig = network;
                }

                // NetworkId is an int, so this is null only when no saved configuration matched.
                // In that case the network is requested through the connectivity service.
                if (particleConfig?.NetworkId == null)
                {
                    var specifier = new WifiNetworkSpecifier.Builder()
                        .SetSsid(ssid)
                        .Build();

                    // Removing the internet capability lets the request match an access point that
                    // offers no route to the internet.
                    var request = new NetworkRequest.Builder()
                        .AddTransportType(Android.Net.TransportType.Wifi)
                        .RemoveCapability(Android.Net.NetCapability.Internet)
                        .SetNetworkSpecifier(specifier)
                       .Build();

                    if (Android.App.Application.Context.GetSystemService(Context.ConnectivityService) is ConnectivityManager connectivityManager)
                    {
                        // Any earlier request made with the same callback is withdrawn first, so
                        // only the newest request drives the flag.
                        if (_networkCallbackRegistered)
                            connectivityManager.UnregisterNetworkCallback(_networkCallback);
                        connectivityManager.RequestNetwork(request, _networkCallback);
                        _networkCallbackRegistered = true;
                    }
                    else
                    {
                        throw new ConfigureWifiException("Config failed; device connectivity service unavailable.");
                    }

                    // The flag is reset before waiting so a result from an earlier request cannot
                    // satisfy this one. The loop checks every 500 ms until a callback sets it and
                    // has no timeout of its own.
                    this._networkConnected = null;
                    while (!this._networkConnected.HasValue)
                    {
                        await Task.Delay(500);
                    }

                    if (this._networkConnected != true)
                    {
                        throw new ConfigureWifiException("Unable to connect to " + ssid + "; please try again.");
                    }
                    // "Connect to network" code now handled in network callback.
                }
                else if (particleConfig.NetworkId == wifiManager.ConnectionInfo.NetworkId)
                {
                    // Ensure already connected to an access point AP is bound to network for comms even though device might have internet connectivity
                    bindProcessToNetwork();
                }
            }
        }

        public override void DisconnectFromController()
        {
            // Unbinding comes first, so process traffic is released even when a service lookup
            // below returns early or throws.
            unbindProcessFromNetwork();
            if (!(Android.App.Application.Context.GetSystemService(Context.WifiService) is WifiManager wifiManager))
            {
                return; // nothing to do
            }

            if (Android.App.Application.Context.GetSystemService(Context.ConnectivityService) is ConnectivityManager connectivityManager)
            {
                if (_networkCallbackRegistered)
                    connectivityManager.UnregisterNetworkCallback(_networkCallback);
                // The flag is cleared on both paths, so the next connect registers the callback
                // afresh.
                _networkCallbackRegistered = false;
            }
            else
            {
                throw new ConfigureWifiException("Config failed; device connectivity service unavailable.");
            }
        }

        /// <summary>
        /// Forwards the system's available and unavailable notifications to settable delegates, so
        /// the enclosing service can react in lambdas that update its own fields.
        /// </summary>
        private class NetworkCallback : ConnectivityManager.NetworkCallback
        {
            public Action<Android.Net.Network> NetworkAvailable { get; set; }
            public Action NetworkUnavailable { get; set; }

            public override void OnAvailable(Android.Net.Network network)
            {
                base.OnAvailable(network);
                this.NetworkAvailable?.Invoke(network);
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();
                this.NetworkUnavailable?.Invoke();
            }
        }
    }
}
