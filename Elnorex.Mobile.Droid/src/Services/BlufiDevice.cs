/*
 * Wraps one Android Bluetooth device for BluFi provisioning. Connect builds a BlufiClient with a
 * GATT callback and a main callback. Each request method then waits for connection and
 * characteristic discovery, parks a TaskCompletionSource on the main callback, sends the request
 * and polls that source for up to ten seconds. The main callback completes the source when the
 * device replies, and the finally block clears it, which cancels a source still pending. GATT
 * connect and disconnect events are re-raised as Changed on the UI thread, and CleanUp runs before
 * each Connect and on Disconnect and Dispose.
 */
using Android.App;
using Android.Bluetooth;
using Android.Runtime;
using Elnorex.Mobile.Droid.Services;
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Droid.Blufi;
using Xamarin.Forms;
using Elnorex.Mobile.Helpers;

namespace Elnorex.Mobile.Droid.Services
{
    internal class BlufiDevice : IBlufiDevice, IDisposable
    {
        public event EventHandler Changed;

        private BluetoothDevice bluetoothDevice;

        /// <summary>
        /// These exist only between Connect and CleanUp; while they are null, IsConnected is false
        /// and the request methods treat the device as not ready.
        /// </summary>
        private BlufiClient blufiClient;
        private BlufiGattCallback gattCallback;
        private BlufiMainCallback mainCallback;

        public BlufiDevice(BluetoothDevice bluetoothDevice)
        {
            this.bluetoothDevice = bluetoothDevice;
        }

        /// <summary>
        /// Prefers the serial number once one is set, then the Bluetooth name, then the MAC address
        /// when the name is blank; the result is null only with no serial and no device.
        /// </summary>
        public string Name
        {
            get
            {
                if (!String.IsNullOrEmpty(SerialNumber))
                    return SerialNumber.GetDisplayName();

                if (bluetoothDevice == null)
                    return null;

                if (String.IsNullOrWhiteSpace(bluetoothDevice.Name))
                    return bluetoothDevice.Address;
                return bluetoothDevice.Name;

            }
        }

        /// <summary>
        /// Nothing in this class assigns it; it stays empty until a caller sets it, and Name then
        /// switches to the serial-based display name.
        /// </summary>
        public string SerialNumber { get; set; }

        public string Address
        {
            get
            {
                return bluetoothDevice?.Address;
            }
        }

        public bool IsConnected
        {
            get
            {
                // False before Connect and after CleanUp, because the GATT callback is null then.
                return gattCallback?.IsConnected ?? false;
            }
        }

        /// <summary>
        /// CleanUp resets it, and whichever of the two callbacks reports discovery first sets it;
        /// every request method waits for it.
        /// </summary>
        public bool IsCharacteristicDiscovered
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true once the connect request is issued, not once the link is up. The real state
        /// arrives later through the GATT callback events, so callers depend on IsConnected or on
        /// the polling in the request methods.
        /// </summary>
        public async Task<bool> Connect()
        {
            // Closes the earlier client and detaches its handlers before new ones are created.
            await CleanUp();

            try
            {
                var context = Android.App.Application.Context;

                blufiClient = new BlufiClient(context, bluetoothDevice);
                gattCallback = new BlufiGattCallback();
                gattCallback.Connected += GattCallback_Connected;
                gattCallback.Disconnected += GattCallback_Disconnected;
                gattCallback.CharacteristicDiscovered += GattCallback_CharacteristicDiscovered;

                mainCallback = new BlufiMainCallback();
                mainCallback.CharacteristicDiscovered += mainCallback_CharacteristicDiscovered;

                // Both callbacks are attached before Connect so they are in place for the first
                // events.
                blufiClient.SetGattCallback(gattCallback);
                blufiClient.SetBlufiCallback(mainCallback);
                blufiClient.Connect();
            }
            catch (Exception ex)
            {

                // Any failure while building or starting the client yields false; the fields set
                // so far stay until the next CleanUp.
                return false;
            }

            return true;
        }

        public async Task<bool> Disconnect()
        {
            await CleanUp();
            return true;
        }

        private void mainCallback_CharacteristicDiscovered(object sender, EventArgs e)
        {
            IsCharacteristicDiscovered = true;
        }

        private void GattCallback_CharacteristicDiscovered(object sender, EventArgs e)
        {
            IsCharacteristicDiscovered = true;
        }

        public async Task<IBlufiStatus> GetStatus()
        {
            try
            {
                //wait up to 10 seconds for device to be connected and discovered
                for (var i = 0; i < 40; i++)
                {
                    if (IsConnected && IsCharacteristicDiscovered && mainCallback != null)
                        break;

                    await Task.Delay(250);
                }

                // Still not ready after the wait means null; for example, a device that never
                // reached discovery within 40 × 250 ms.
                if (!IsConnected || !IsCharacteristicDiscovered || mainCallback == null)
                    return null;

                var source = new TaskCompletionSource<IBlufiStatus>();
                try
                {
                    // Assigning through the callback's setter cancels any earlier status source
                    // that is still pending.
                    mainCallback.StatusCompletionSource = source;
                    blufiClient.RequestDeviceStatus();
                    var task = source.Task;
                    // A second poll gives the reply another 40 × 250 ms = 10 s; if the task never
                    // completes, null is returned below.
                    for (var i = 0; i < 40; i++)
                    {
                        if (task.IsCompleted)
                            return await task;

                        await Task.Delay(250);
                    }
                }
                finally
                {
                    // Clearing the slot cancels the source if it is still pending, and a late
                    // reply then finds no slot to complete.
                    mainCallback.StatusCompletionSource = null;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any exception, including awaiting a source cancelled by a newer request, becomes
                // null.
                return null;
            }
        }

        public async Task<bool> ConfigureWifi(string ssid, string password)
        {
            try
            {
                //wait up to 10 seconds for device to be connected and discovered
                for (var i = 0; i < 40; i++)
                {
                    if (IsConnected && IsCharacteristicDiscovered && mainCallback != null)
                        break;

                    await Task.Delay(250);
                }

                if (!IsConnected || !IsCharacteristicDiscovered || mainCallback == null)
                    return false;

                var source = new TaskCompletionSource<bool>();
                try
                {
                    mainCallback.ConfigureWifiSource = source;

                    var configParams = new BlufiConfigureParams();
                    // Station mode: the device joins the given network as a client.
                    configParams.OpMode = BlufiParameter.OP_MODE_STA;
                    // Java String.GetBytes uses the platform default charset, so the SSID is sent
                    // in that encoding.
                    byte[] ssidBytes = new Java.Lang.String(ssid).GetBytes();
                    configParams.StaSSIDBytes = ssidBytes;
                    Java.Lang.String pass = new Java.Lang.String(password);
                    configParams.StaPassword = pass;

                    // Configure runs on a pool thread so the calling thread is not held while the
                    // parameters are posted.
                    await Task.Run(() =>
                    {
                        blufiClient.Configure(configParams);
                    });

                    var task = source.Task;
                    for (var i = 0; i < 40; i++)
                    {
                        if (task.IsCompleted)
                            return await task;

                        await Task.Delay(250);
                    }
                }
                finally
                {
                    mainCallback.ConfigureWifiSource = null;
                }

                // A timeout without a configure result reports false.
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<string> GetDortadexSerialNumber()
        {
            try
            {
                //wait up to 10 seconds for device to be connected and discovered
                for (var i = 0; i < 40; i++)
                {
                    if (IsConnected && IsCharacteristicDiscovered && mainCallback != null)
                        break;

                    await Task.Delay(250);
                }

                if (!IsConnected || !IsCharacteristicDiscovered || mainCallback == null)
                    return null;

                var source = new TaskCompletionSource<string>();
                try
                {
                    mainCallback.GetSerialNumberCompletionSource = source;
                    // Sends a one-byte custom-data request; the serial number comes back through
                    // the callback's OnReceiveCustomData.
                    blufiClient.PostCustomData(new byte[] { 0x01 });
                    var task = source.Task;
                    for (var i = 0; i < 40; i++)
                    {
                        if (task.IsCompleted)
                            return await task;

                        await Task.Delay(250);
                    }
                }
                finally
                {
                    mainCallback.GetSerialNumberCompletionSource = null;
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public void Dispose()
        {
            // CleanUp is started but not awaited, so Dispose returns before the close wait
            // finishes.
            _ = CleanUp();
        }

        async Task CleanUp()
        {
            try
            {
                // Cleared first so the request methods stop treating the old session as ready.
                IsCharacteristicDiscovered = false;

                if (blufiClient != null)
                {
                    try
                    {
                        blufiClient.RequestCloseConnection();

                        // Waits for the link to drop: the check attempts > 20 runs before each
                        // delay, giving at most 21 delays of 100 ms, about 2.1 s.
                        int attempts = 0;
                        while (IsConnected)
                        {
                            if (attempts > 20)
                                break;

                            await Task.Delay(100);
                            attempts++;
                        }
                    }
                    catch (Exception ex) { }

                    // Close runs even when the close request or the wait throws, because that
                    // inner catch swallows the error.
                    blufiClient.Close();
                    blufiClient = null;

                }

                // Detaching handlers keeps late events from an old session from raising Changed or
                // setting IsCharacteristicDiscovered during the next one.
                if (gattCallback != null)
                {
                    gattCallback.Connected -= GattCallback_Connected;
                    gattCallback.Disconnected -= GattCallback_Disconnected;
                    gattCallback.CharacteristicDiscovered -= GattCallback_CharacteristicDiscovered;
                    gattCallback.Dispose();
                    gattCallback = null;
                }
                if (mainCallback != null)
                {
                    mainCallback.CharacteristicDiscovered -= mainCallback_CharacteristicDiscovered;
                    mainCallback = null;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void GattCallback_Disconnected(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void GattCallback_Connected(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Posted to the UI thread with Device.BeginInvokeOnMainThread rather than run inline, so
        /// handlers may update views.
        /// </summary>
        protected virtual void OnChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Changed?.Invoke(this, EventArgs.Empty);
            });
        }

        public async Task<IEnumerable<string>> ScanForSSIDs()
        {
            try
            {
                //wait up to 10 seconds for device to be connected and discovered
                for (var i = 0; i < 40; i++)
                {
                    if (IsConnected && IsCharacteristicDiscovered && mainCallback != null)
                        break;

                    await Task.Delay(250);
                }

                if (!IsConnected || !IsCharacteristicDiscovered || mainCallback == null)
                    return null;

                var source = new TaskCompletionSource<IEnumerable<BlufiScanResult>>();
                try
                {
                    // The callback hands scan results over on the UI thread; this loop then sees
                    // the completed task.
                    mainCallback.ConfigureWifiScanSource = source;

                    await Task.Run(() =>
                    {
                        blufiClient.RequestDeviceWifiScan();
                    });

                    var task = source.Task;
                    for (var i = 0; i < 40; i++)
                    {
                        if (task.IsCompleted)
                        {
                            var results = await task;
                            if(results == null)
                            {
                                return null;
                            }
                            else
                            {
                                // Drops null entries and empty SSIDs and removes duplicates; for
                                // example, SSIDs Home, empty, Home, Lab give Home and Lab.
                                return (from r in results
                                       where r != null && !String.IsNullOrEmpty(r.SSID?.ToString())
                                       select r.SSID.ToString()).Distinct().ToArray();
                            }
                        }

                        await Task.Delay(250);
                    }
                }
                finally
                {
                    mainCallback.ConfigureWifiScanSource = null;
                }

                // A timeout without scan results yields null.
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
