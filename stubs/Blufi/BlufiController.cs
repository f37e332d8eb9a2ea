// Stands in for the controller's end of BluFi (the radio side of the device the BluFi client library talks to).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Android.Bluetooth;

namespace Elnorex.Mobile.Droid.Blufi
{
    /// <summary>
    /// A controller within Bluetooth reach. It serves the BluFi service, sees the Wi-Fi networks of its settings, keeps
    /// the network it is configured with, joins it when it sees it (with the right password, where one is set) and
    /// reports that in its status, and tells the cloud service (ELNOREX_CLOUD_API_URI, http://127.0.0.1:5080/) whether it
    /// is on Wi-Fi, as a controller connects to the cloud once on Wi-Fi.
    /// </summary>
    public sealed class BlufiController
    {
        static readonly Dictionary<string, BlufiController> inRange = new Dictionary<string, BlufiController>();
        static readonly HttpClient cloud = new HttpClient { BaseAddress = new Uri(CloudAddress()) };

        /// <param name="networks">SSID → password the network wants (null: any).</param>
        public BlufiController(string address, string serialNumber, IDictionary<string, string> networks)
        {
            SerialNumber = serialNumber;
            Networks = networks;
            Device = new BluetoothDevice(address, "BLUFI_DEVICE");
            var service = new BluetoothGattService(BlufiParameter.UUID_SERVICE_STRING);
            service.Characteristics.Add(new BluetoothGattCharacteristic(BlufiParameter.UUID_WRITE_CHARACTERISTIC));
            service.Characteristics.Add(new BluetoothGattCharacteristic(BlufiParameter.UUID_NOTIFICATION_CHARACTERISTIC));
            Device.Services.Add(service);
        }

        public BluetoothDevice Device { get; }

        public string SerialNumber { get; }

        public IDictionary<string, string> Networks { get; }

        public string StaSsid { get; private set; }

        public string StaPassword { get; private set; }

        public bool IsWifiConnected { get; private set; }

        /// <summary>
        /// Puts the controllers of the settings within reach: BLUFI_CONTROLLERS ("serial@address;…") seeing the networks of
        /// BLUFI_NETWORKS ("Home=password;Shop;…", a network without "=" takes any password).
        /// </summary>
        public static IReadOnlyList<BlufiController> PlaceFromEnvironment()
        {
            var networks = Split("BLUFI_NETWORKS").Select(n => n.Split(new[] { '=' }, 2))
                .ToDictionary(n => n[0], n => n.Length > 1 ? n[1] : null);
            return Split("BLUFI_CONTROLLERS").Select(c => c.Split('@')).Where(c => c.Length == 2)
                .Select(c => new BlufiController(c[1], c[0], new Dictionary<string, string>(networks)))
                .Select(c => c.PlaceInRange()).ToList();
        }

        static IEnumerable<string> Split(string variable) => (Environment.GetEnvironmentVariable(variable) ?? "")
            .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());

        /// <summary>Puts the controller within reach, in place of any device at its address.</summary>
        public BlufiController PlaceInRange()
        {
            lock (inRange)
                inRange[Device.Address] = this;
            var devices = BluetoothAdapter.DefaultAdapter.DevicesInRange;
            lock (devices)
            {
                foreach (var other in devices.Where(d => d.Address == Device.Address).ToList())
                    devices.Remove(other);
                devices.Add(Device);
            }
            return this;
        }

        internal static BlufiController At(string address)
        {
            lock (inRange)
                return inRange.TryGetValue(address, out var controller) ? controller : null;
        }

        internal void Configure(string ssid, string password)
        {
            StaSsid = ssid;
            StaPassword = password;
            IsWifiConnected = Networks.TryGetValue(ssid, out var wanted) && (wanted == null || wanted == password);
            TellCloud(IsWifiConnected);
        }

        static string CloudAddress()
        {
            var address = Environment.GetEnvironmentVariable("ELNOREX_CLOUD_API_URI");
            return string.IsNullOrWhiteSpace(address) ? "http://127.0.0.1:5080/" : address;
        }

        // A cloud service out of reach hears nothing: the controller is not online there.
        async void TellCloud(bool online)
        {
            try
            {
                using (await cloud.PostAsync($"devices/{SerialNumber}/connection?online={(online ? "true" : "false")}", null))
                {
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
            }
        }

        internal BlufiStatusResponse Status() => new BlufiStatusResponse
        {
            IsStaConnectWifi = IsWifiConnected,
            StaSSID = StaSsid,
            StaPassword = StaPassword,
            StaBSSID = IsWifiConnected ? Bssid(StaSsid) : null,
        };

        // The access point's MAC address: a stable, locally administered one per network name.
        static string Bssid(string ssid)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(ssid)).Take(6).ToArray();
                bytes[0] = (byte)((bytes[0] | 0x02) & 0xFE);
                return string.Join(":", bytes.Select(b => b.ToString("x2")));
            }
        }
    }
}
