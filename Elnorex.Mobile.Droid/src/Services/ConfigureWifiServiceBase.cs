/*
 * Provides shared Android Wi-Fi plumbing for the access point connectors: a scan gated on location
 * permission that returns SSIDs, and static helpers that bind or unbind all of the process's
 * network traffic. GetSsids checks permission, then runs a blocking scan on a worker thread. There
 * a broadcast receiver signals a wait handle once scan results arrive. Subclasses supply
 * ConnectToAccessPoint and DisconnectFromController and call the bind and unbind helpers around
 * them.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Exceptions;
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Elnorex.Mobile.Droid.Services.ConfigureWifiServiceBase;

namespace Elnorex.Mobile.Droid.Services
{
    abstract class ConfigureWifiServiceBase : IConfigureWifiService
    {
        /// <summary>
        /// Resolved once from the application context when the object is built. performWifiScan
        /// checks it for null before scanning.
        /// </summary>
        protected readonly WifiManager _wifiManager;
        protected readonly Context _context;

        public ConfigureWifiServiceBase()
        {
            this._context = Android.App.Application.Context;
            this._wifiManager = this._context.GetSystemService(Context.WifiService) as WifiManager;
        }

        public bool IsWifiEnabled => _wifiManager.IsWifiEnabled;

        public async Task<IEnumerable<string>> GetSsids()
        {
            try
            {
                // Android requires location permission for scan results. A denial surfaces as
                // LocationAccessDenied, which the first catch rethrows unchanged, while every
                // other failure is rewrapped as ConfigureWifiException with the same message.
                if (!await PermissionsManager.CheckAndRequestPermission<Xamarin.Essentials.Permissions.LocationWhenInUse>())
                    throw new LocationAccessDenied("Permission to access this device's location is required to scan for WiFi networks.");

                // The scan can block for up to 10 seconds on a wait handle, so it runs off the
                // calling thread.
                return await Task.Run(() => performWifiScan());
            }
            catch (LocationAccessDenied)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ConfigureWifiException(ex.Message);
            }
        }

        /// <summary>
        /// Returns null when there is no Wi-Fi manager, or when a scan started but no results
        /// broadcast arrived within the wait.
        /// </summary>
        private IEnumerable<string> performWifiScan()
        {
            IEnumerable<string> accessPoints = null;
            if (this._wifiManager != null)
            {
                // Starts unsignalled. The receiver's handler sets it once results are broadcast.
                var waitHandle = new ManualResetEvent(false);
                var wifiReceiver = new WifiReceiver();
                wifiReceiver.WifiScanResultsAvailable += new WifiReceiver.WifiScanResultsAvailableHandler((sender, args) =>
                {
                    // Runs when the broadcast arrives and hands the SSIDs back to the waiting scan
                    // thread through the captured variable, then releases it.
                    accessPoints = this._wifiManager?.ScanResults.Select(s => s.Ssid);
                    waitHandle.Set();
                });

                // The receiver is registered before StartScan so that a broadcast following
                // immediately is not missed.
                this._context.RegisterReceiver(wifiReceiver, new IntentFilter(WifiManager.ScanResultsAvailableAction), ActivityFlags.GrantWriteUriPermission);

                var scanStarted = this._wifiManager.StartScan();
                // Waits at most 10000 ms. After a timeout, accessPoints is still null.
                if (scanStarted)
                    waitHandle.WaitOne(10000);

                // Reached whether the wait was signalled or timed out, so the receiver is
                // unregistered on both paths.
                this._context.UnregisterReceiver(wifiReceiver);

                // When the system refuses to start a scan, the last cached results are used
                // instead. With none cached the method throws, and GetSsids wraps that in
                // ConfigureWifiException.
                if (!scanStarted)
                {
                    if (this._wifiManager?.ScanResults != null)
                        accessPoints = this._wifiManager?.ScanResults.Select(s => s.Ssid);
                    else
                        throw new Exception("Unable to retrieve Wi-Fi networks; please ensure location services are enabled to continue.");
                }
            }
            return accessPoints;
        }

        public abstract Task ConnectToAccessPoint(string ssid);

        public abstract void DisconnectFromController();

        /// <summary>
        /// Looks only at Wi-Fi networks. The first one whose extra info passes the prefix check is
        /// bound at once. Otherwise the process is bound to the last Wi-Fi network that is
        /// connected or connecting, or to null when there is none, which clears any binding.
        /// Nothing happens below API 23.
        /// </summary>
        protected static void bindProcessToNetwork()
        {
            // Bind all network access for this process to the Dortadex network
            // https://developer.android.com/guide/topics/connectivity/wifi-bind.html
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                if (Android.App.Application.Context.GetSystemService(Context.ConnectivityService) is ConnectivityManager connectivityManager)
                {
                    Android.Net.Network bindingNetwork = null;
                    foreach (Android.Net.Network network in connectivityManager.GetAllNetworks())
                    {
                        var networkInfo = connectivityManager.GetNetworkInfo(network);
                        // A null-conditional is used because GetNetworkInfo can return null for a
                        // network that has gone away. Such networks are skipped.
                        if (networkInfo?.Type == Android.Net.ConnectivityType.Wifi)
                        {
                            if (isDortadexNetwork(networkInfo.ExtraInfo))
                            {
                                connectivityManager.BindProcessToNetwork(network);
                                return;
                            }
                            else if (networkInfo.IsConnectedOrConnecting)
                                bindingNetwork = network;
                        }
                    }
                    connectivityManager.BindProcessToNetwork(bindingNetwork); // Which may be null causing link to be unbound anyway.
                }
            }
        }

        /// <summary>
        /// Matches extra info against a fixed set of name prefixes, ignoring case. Each prefix
        /// includes the leading double quote that Android puts around SSIDs, so an unquoted name
        /// never matches. Null never matches either.
        /// </summary>
        protected static bool isDortadexNetwork(string networkExtraInfo)
        {
            if (networkExtraInfo == null) return false;
            return networkExtraInfo.StartsWith("\"Photon-", StringComparison.OrdinalIgnoreCase)
                || networkExtraInfo.StartsWith("\"Hydro-", StringComparison.OrdinalIgnoreCase)
                || networkExtraInfo.StartsWith("\"Grow-", StringComparison.OrdinalIgnoreCase)
                || networkExtraInfo.StartsWith("\"Dortadex-", StringComparison.OrdinalIgnoreCase)
                || networkExtraInfo.StartsWith("\"Lordanor-", StringComparison.OrdinalIgnoreCase)
                || networkExtraInfo.StartsWith("\"Quest-", StringComparison.OrdinalIgnoreCase)
                || networkExtraInfo.StartsWith("\"Galvivel-", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Clears any process binding: BindProcessToNetwork(null) on API 23 and later, the older
        /// SetProcessDefaultNetwork(null) on API 21 and 22, and nothing below that.
        /// </summary>
        protected static void unbindProcessFromNetwork()
        {
            // Allow all network access for this process
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                if (Android.App.Application.Context.GetSystemService(Context.ConnectivityService) is ConnectivityManager connectivityManager)
                {
                    connectivityManager.BindProcessToNetwork(null);
                }
            }
            else if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                ConnectivityManager.SetProcessDefaultNetwork(null);
            }
        }

        /// <summary>
        /// Raises WifiScanResultsAvailable for every broadcast it receives. The intent filter used
        /// in performWifiScan limits those broadcasts to scan-results intents.
        /// </summary>
        protected class WifiReceiver : BroadcastReceiver
        {
            public delegate void WifiScanResultsAvailableHandler(object sender, EventArgs e);

            public event WifiScanResultsAvailableHandler WifiScanResultsAvailable;

            public override void OnReceive(Context context, Intent intent)
            {
                WifiScanResultsAvailable?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
