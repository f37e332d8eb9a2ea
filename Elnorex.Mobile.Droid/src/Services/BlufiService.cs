/*
 * Handles BluFi device discovery on Android. It checks that a Bluetooth adapter and LE scanner
 * exist, checks and requests location permission (plus BluetoothSPermission from API 31), and runs
 * a low-latency LE scan filtered to the BluFi service UUID. The active ScanBlufiCallback doubles
 * as the scanning flag, and ScanDevices stops any earlier scan before starting a new one. Wi-Fi
 * network listing goes to App.ConfigureWifiService, not to a BluFi device.
 */
using System.Collections.ObjectModel;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.OS;
using Android.Runtime;
using Elnorex.Mobile.Droid.Services;
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnorex.Mobile.Droid.Blufi;
using Xamarin.Essentials;

namespace Elnorex.Mobile.Droid.Services
{
    internal class BlufiService : IBlufiService
    {
        const string blufiFilter = "BLUFI";
        /// <summary>
        /// Non-null while a scan started here is in effect; StopScanDevices resets it.
        /// </summary>
        private ScanBlufiCallback scanCallback;

        public bool IsScanningDevices
        {
            get
            {
                return scanCallback != null;
            }
        }

        public IBlufiDevice CurrentDevice { get; set; }

        public BlufiService()
        {

        }

        /// <summary>
        /// True only when both the default adapter and its LE scanner exist, since ScanDevices
        /// starts its scan on that scanner.
        /// </summary>
        public async Task<bool> IsBluetoothAvailable()
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            var scanner = adapter?.BluetoothLeScanner;

            if (adapter == null || scanner == null)
                return false;

            return await Task.FromResult(true);
        }

        public async Task<bool> IsBluetoothEnabled()
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            var scanner = adapter?.BluetoothLeScanner;

            if (adapter == null || scanner == null)
                return false;

            return await Task.FromResult(adapter.IsEnabled);
        }

        public async Task<bool> HasPermission()
        {
            // Below API 23 no runtime permission is checked and true is returned.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>() != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    return false;
                }
                else if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
                {
                    if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Elnorex.Mobile.Droid.Blufi.BluetoothSPermission>() != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public async Task RequestPermission()
        {
            await PermissionsManager.CheckAndRequestPermission<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                await PermissionsManager.CheckAndRequestPermission<Elnorex.Mobile.Droid.Blufi.BluetoothSPermission>();
            }
        }

        public Task<bool> CanScanSsids()
        {
            return Task.FromResult(App.ConfigureWifiService != null);
        }

        public async Task<IEnumerable<string>> ScanForSSIDs()
        {
            try
            {
                // Any exception, including awaiting when no Wi-Fi service is set, yields null.
                return await App.ConfigureWifiService?.GetSsids();
            }
            catch { }

            return null;
        }

        public async Task<ObservableCollection<IBlufiDevice>> ScanDevices()
        {
            if (!await IsBluetoothEnabled())
                return null;

            var hasPermission = await HasPermission();
            if (!hasPermission)
            {
                // LocationAlways is also requested, but only the when-in-use result and, from API
                // 31, BluetoothSPermission decide whether the scan goes ahead.
                var permission1 = await PermissionsManager.CheckAndRequestPermission<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                var permission2 = await PermissionsManager.CheckAndRequestPermission<Xamarin.Essentials.Permissions.LocationAlways>();
                hasPermission = permission1;
                if (hasPermission && (int)Android.OS.Build.VERSION.SdkInt >= 31)
                {
                    hasPermission = await PermissionsManager.CheckAndRequestPermission<Elnorex.Mobile.Droid.Blufi.BluetoothSPermission>();
                }
                if (!hasPermission)
                    return null;
            }

            // A running scan is stopped first so the old callback does not stay registered.
            if (scanCallback != null)
                await StopScanDevices();

            var bluetoothScanner = BluetoothAdapter.DefaultAdapter.BluetoothLeScanner;
            scanCallback = new ScanBlufiCallback();
            ScanSettings scanSettings = new ScanSettings.Builder()
                .SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency)
                .Build();
            List<ScanFilter> scanFilters = new List<ScanFilter>();
            var builder = new ScanFilter.Builder();
            // Only advertisements carrying the BluFi service UUID are reported.
            builder.SetServiceUuid(Android.OS.ParcelUuid.FromString(BlufiParameter.UUID_SERVICE_STRING));
            scanFilters.Add(builder.Build());
            bluetoothScanner.StartScan(scanFilters, scanSettings, scanCallback);
            // The scan keeps running after this returns, and callers get the callback's Devices
            // collection; StopScanDevices ends the scan.
            return scanCallback.Devices;
        }

        public async Task<bool> StopScanDevices()
        {
            try
            {
                var scanner = BluetoothAdapter.DefaultAdapter?.BluetoothLeScanner;
                if (scanner == null)
                    return false;

                scanner.StopScan(scanCallback);
                return await Task.FromResult(true);
            }
            finally
            {
                // Cleared in finally so IsScanningDevices turns false even when the scanner is
                // gone and false is returned.
                scanCallback = null;
            }
        }
    }
}
