// Stands in for Android: Android.Net and Android.Net.Wifi of Mono.Android. The phone's Wi-Fi radio sees the networks
// named in ANDROID_WIFI_NETWORKS ("Home;Photon-1A2B"); ANDROID_WIFI_CONNECTED names a saved network it is on at start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Net.Wifi;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        internal Uri(string text)
        {
            this.text = text ?? throw new ArgumentNullException(nameof(text));
        }

        public override string ToString() => text;
    }

    public enum ConnectivityType
    {
        Wifi = 1,
    }

    public enum TransportType
    {
        Wifi = 1,
    }

    public enum NetCapability
    {
        Internet = 12,
    }

    /// <summary>A network the phone is on.</summary>
    public sealed class Network : Java.Lang.Object
    {
        internal Network(ConnectivityType type, string extraInfo)
        {
            Info = new NetworkInfo(type, extraInfo);
        }

        internal NetworkInfo Info { get; }
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, string extraInfo)
        {
            Type = type;
            ExtraInfo = extraInfo;
        }

        public ConnectivityType Type { get; }

        /// <summary>For Wi-Fi: the quoted SSID.</summary>
        public string ExtraInfo { get; }

        public bool IsConnectedOrConnecting => true;
    }

    public abstract class NetworkSpecifier : Java.Lang.Object
    {
    }

    public sealed class NetworkRequest : Java.Lang.Object
    {
        NetworkRequest(NetworkSpecifier specifier)
        {
            Specifier = specifier;
        }

        internal NetworkSpecifier Specifier { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly HashSet<TransportType> transports = new HashSet<TransportType>();
            readonly HashSet<NetCapability> capabilities = new HashSet<NetCapability> { NetCapability.Internet };
            NetworkSpecifier specifier;

            public Builder AddTransportType(TransportType transportType)
            {
                transports.Add(transportType);
                return this;
            }

            public Builder RemoveCapability(NetCapability capability)
            {
                capabilities.Remove(capability);
                return this;
            }

            public Builder SetNetworkSpecifier(NetworkSpecifier networkSpecifier)
            {
                specifier = networkSpecifier;
                return this;
            }

            /// <summary>A Wi-Fi network named by a specifier has no internet: such a request must drop that capability.</summary>
            public NetworkRequest Build()
            {
                if (specifier is WifiNetworkSpecifier && (!transports.Contains(TransportType.Wifi) || capabilities.Contains(NetCapability.Internet)))
                    throw new ArgumentException("A Wi-Fi specifier needs the Wi-Fi transport and no internet capability.");
                return new NetworkRequest(specifier);
            }
        }
    }

    /// <summary>The phone's networks: its Wi-Fi connection and the networks apps asked for; which one the process is bound to.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        // how long the phone takes to join a network it was asked for
        const int JoinMillis = 1000;
        static Network processNetwork;
        readonly WifiManager wifi;
        readonly Dictionary<NetworkCallback, Network> requests = new Dictionary<NetworkCallback, Network>();

        internal ConnectivityManager(WifiManager wifi)
        {
            this.wifi = wifi;
        }

        public Network[] GetAllNetworks()
        {
            lock (requests)
                return new[] { wifi.ConnectedNetwork }.Concat(requests.Values).Where(n => n != null).Distinct().ToArray();
        }

        public NetworkInfo GetNetworkInfo(Network network) => GetAllNetworks().Contains(network) ? network.Info : null;

        /// <summary>Binds the process to a network it is on (null unbinds); false for a network it is not on.</summary>
        public bool BindProcessToNetwork(Network network)
        {
            if (network != null && !GetAllNetworks().Contains(network))
                return false;
            processNetwork = network;
            return true;
        }

        public static bool SetProcessDefaultNetwork(Network network)
        {
            processNetwork = network;
            return true;
        }

        public Network BoundNetworkForProcess => processNetwork;

        /// <summary>
        /// Asks for a network. For a Wi-Fi network in range the user's approval is taken as given and the phone joins it;
        /// otherwise the request is unavailable. The callback comes later, once the join has taken its time (well after the
        /// call has returned), off the main thread, as on a device.
        /// </summary>
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            var ssid = (request.Specifier as WifiNetworkSpecifier)?.Ssid;
            Task.Delay(JoinMillis).ContinueWith(_ =>
            {
                if (ssid != null && wifi.IsWifiEnabled && wifi.NetworksInRange.Contains(ssid))
                {
                    var network = new Network(ConnectivityType.Wifi, "\"" + ssid + "\"");
                    lock (requests)
                        requests[networkCallback] = network;
                    Android.Host.AndroidHostRuntime.Print($"[wifi] joined \"{ssid}\" for the app");
                    networkCallback.OnAvailable(network);
                }
                else
                    networkCallback.OnUnavailable();
            });
        }

        /// <summary>Releases the network asked for with this callback; the phone leaves it.</summary>
        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            lock (requests)
            {
                if (requests.TryGetValue(networkCallback, out var network))
                {
                    requests.Remove(networkCallback);
                    if (processNetwork == network)
                        processNetwork = null;
                    Android.Host.AndroidHostRuntime.Print($"[wifi] left {network.Info.ExtraInfo}");
                }
            }
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnUnavailable()
            {
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public enum WifiStatus
    {
        Current = 0,
        Disabled = 1,
        Enabled = 2,
    }

    public enum KeyManagementType
    {
        None = 0,
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        /// <summary>The quoted SSID.</summary>
        public string Ssid { get; set; }

        public int NetworkId { get; set; } = -1;

        public WifiStatus StatusField { get; set; } = WifiStatus.Disabled;

        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(int networkId)
        {
            NetworkId = networkId;
        }

        public int NetworkId { get; }
    }

    public class ScanResult : Java.Lang.Object
    {
        internal ScanResult(string ssid)
        {
            Ssid = ssid;
        }

        public string Ssid { get; }
    }

    public sealed class WifiNetworkSpecifier : NetworkSpecifier
    {
        WifiNetworkSpecifier(string ssid)
        {
            Ssid = ssid;
        }

        internal string Ssid { get; }

        public sealed class Builder : Java.Lang.Object
        {
            string ssid;

            public Builder SetSsid(string ssid)
            {
                this.ssid = ssid;
                return this;
            }

            public WifiNetworkSpecifier Build() => new WifiNetworkSpecifier(ssid ?? throw new InvalidOperationException("No SSID."));
        }
    }

    /// <summary>The phone's Wi-Fi radio: the networks in range, the saved networks, the one it is connected to.</summary>
    public class WifiManager : Java.Lang.Object
    {
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";

        readonly List<WifiConfiguration> saved = new List<WifiConfiguration>();
        int nextNetworkId;
        WifiConfiguration connected;

        internal WifiManager()
        {
            NetworksInRange = (Environment.GetEnvironmentVariable("ANDROID_WIFI_NETWORKS") ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            var current = Environment.GetEnvironmentVariable("ANDROID_WIFI_CONNECTED");
            if (!string.IsNullOrEmpty(current))
                EnableNetwork(AddNetwork(new WifiConfiguration { Ssid = "\"" + current + "\"" }), true);
        }

        public bool IsWifiEnabled { get; set; } = true;

        public IList<string> NetworksInRange { get; }

        public IList<ScanResult> ScanResults { get; private set; } = new List<ScanResult>();

        /// <summary>A copy of the saved networks' list, as a device hands out.</summary>
        public IList<WifiConfiguration> ConfiguredNetworks => saved.ToList();

        public WifiInfo ConnectionInfo => new WifiInfo(connected?.NetworkId ?? -1);

        internal Network ConnectedNetwork { get; private set; }

        /// <summary>Scans (the radio must be on) and broadcasts ScanResultsAvailableAction when the results are in.</summary>
        public bool StartScan()
        {
            if (!IsWifiEnabled)
                return false;
            ScanResults = NetworksInRange.Select(ssid => new ScanResult(ssid)).ToList();
            Android.App.Application.Context.SendBroadcast(new Intent(ScanResultsAvailableAction));
            return true;
        }

        public int AddNetwork(WifiConfiguration config)
        {
            if (string.IsNullOrEmpty(config?.Ssid))
                return -1;
            config.NetworkId = nextNetworkId++;
            saved.Add(config);
            return config.NetworkId;
        }

        /// <summary>Saved networks are kept for the life of the process: nothing more to write.</summary>
        public bool SaveConfiguration() => true;

        /// <summary>Enables a saved network; with attemptConnect the others are disabled and the phone joins it if in range.</summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            var config = Find(netId);
            if (config == null)
                return false;
            if (attemptConnect)
            {
                foreach (var other in saved.Where(c => c != config))
                    other.StatusField = WifiStatus.Disabled;
                Join(config);
            }
            else if (config.StatusField != WifiStatus.Current)
                config.StatusField = WifiStatus.Enabled;
            return true;
        }

        public bool RemoveNetwork(int netId)
        {
            var config = Find(netId);
            if (config == null)
                return false;
            if (config == connected)
                Disconnect();
            return saved.Remove(config);
        }

        public bool Disconnect()
        {
            if (connected != null)
            {
                Android.Host.AndroidHostRuntime.Print($"[wifi] left {connected.Ssid}");
                if (connected.StatusField == WifiStatus.Current)
                    connected.StatusField = WifiStatus.Enabled;
            }
            connected = null;
            ConnectedNetwork = null;
            return true;
        }

        /// <summary>Joins an enabled saved network in range, if it is not on one.</summary>
        public bool Reconnect()
        {
            if (connected == null)
            {
                var config = saved.FirstOrDefault(c => c.StatusField == WifiStatus.Enabled && InRange(c));
                if (config != null)
                    Join(config);
            }
            return true;
        }

        WifiConfiguration Find(int netId) => saved.FirstOrDefault(c => c.NetworkId == netId);

        bool InRange(WifiConfiguration config) => NetworksInRange.Contains(config.Ssid.Trim('"'));

        void Join(WifiConfiguration config)
        {
            if (config != connected)
                config.StatusField = WifiStatus.Enabled;
            if (!IsWifiEnabled || !InRange(config) || config == connected)
                return;
            Disconnect();
            connected = config;
            config.StatusField = WifiStatus.Current;
            ConnectedNetwork = new Network(ConnectivityType.Wifi, config.Ssid);
            Android.Host.AndroidHostRuntime.Print($"[wifi] joined {config.Ssid}");
        }
    }
}
