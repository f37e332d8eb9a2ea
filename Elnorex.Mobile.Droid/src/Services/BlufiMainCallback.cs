/*
 * Receives BluFi client events and turns the replies into results for waiting callers. Each
 * request kind has its own TaskCompletionSource slot, which the device wrapper fills before
 * sending and clears afterward. Replacing or clearing a slot cancels the previous source, so only
 * the newest request of each kind can get a reply. Reply handlers complete the slot with a value
 * on success and with null or false on failure, and do nothing when the slot is empty.
 * OnGattPrepared checks the BluFi service and characteristics, asks for a larger MTU, and may
 * signal discovery.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Bluetooth;
using Elnorex.Mobile.Droid.Blufi;
using Elnorex.Mobile.Helpers;
using Elnorex.Mobile.Services;
using Java.Lang;
using Xamarin.Forms;
using Exception = System.Exception;

namespace Elnorex.Mobile.Droid.Services
{
    public class BlufiMainCallback : BlufiCallback
    {
        public event EventHandler CharacteristicDiscovered;

        private TaskCompletionSource<IBlufiStatus> statusCompletionSource;
        /// <summary>
        /// The setter cancels the old source before storing the new one; setting the same instance
        /// again changes nothing.
        /// </summary>
        public TaskCompletionSource<IBlufiStatus> StatusCompletionSource
        {
            get { return statusCompletionSource; }
            internal set
            {
                if (statusCompletionSource != value)
                {
                    if (statusCompletionSource != null)
                        statusCompletionSource.TrySetCanceled();

                    statusCompletionSource = value;
                }
            }
        }

        private TaskCompletionSource<string> getSerialNumberCompletionSource;
        /// <summary>
        /// Filled by GetDortadexSerialNumber and completed from the custom-data handlers below.
        /// </summary>
        public TaskCompletionSource<string> GetSerialNumberCompletionSource
        {
            get { return getSerialNumberCompletionSource; }
            internal set
            {
                if (getSerialNumberCompletionSource != value)
                {
                    if (getSerialNumberCompletionSource != null)
                        getSerialNumberCompletionSource.TrySetCanceled();

                    getSerialNumberCompletionSource = value;
                }
            }
        }

        private TaskCompletionSource<bool> configureWifiSource;
        /// <summary>
        /// Filled by ConfigureWifi and completed in OnConfigureResult.
        /// </summary>
        public TaskCompletionSource<bool> ConfigureWifiSource
        {
            get { return configureWifiSource; }
            internal set
            {
                if (configureWifiSource != value)
                {
                    if (configureWifiSource != null)
                        configureWifiSource.TrySetCanceled();

                    configureWifiSource = value;
                }
            }
        }

        private TaskCompletionSource<System.Collections.Generic.IEnumerable<BlufiScanResult>> configureWifiScanSource;
        /// <summary>
        /// Filled by the device's ScanForSSIDs and completed in OnDeviceScanResult.
        /// </summary>
        public TaskCompletionSource<System.Collections.Generic.IEnumerable<BlufiScanResult>> ConfigureWifiScanSource
        {
            get { return configureWifiScanSource; }
            internal set
            {
                if (configureWifiScanSource != value)
                {
                    if (configureWifiScanSource != null)
                        configureWifiScanSource.TrySetCanceled();

                    configureWifiScanSource = value;
                }
            }
        }

        private const int DEFAULT_MTU_LENGTH = 512;
        public override void OnGattPrepared(BlufiClient client, BluetoothGatt gatt, BluetoothGattService service, BluetoothGattCharacteristic writeChar, BluetoothGattCharacteristic notifyChar)
        {
            base.OnGattPrepared(client, gatt, service, writeChar, notifyChar);

            // A missing service or a missing write or notify characteristic ends the connection
            // instead of preparing BluFi traffic.
            if(service == null)
            {
                gatt.Disconnect();
                return;
            }

            if (writeChar == null)
            {
                gatt.Disconnect();
                return;
            }

            if (notifyChar == null)
            {
                gatt.Disconnect();
                return;
            }

            // RequestMtu returns false when the request can't be started, and discovery is then
            // signalled here at once. When the request starts, this method raises nothing, and
            // BlufiDevice relies on the GATT callback's own discovery event.
            var requestMtuResult = gatt.RequestMtu(DEFAULT_MTU_LENGTH);
            if (!requestMtuResult)
            {
                OnCharacteristicDiscovered();
            }
            return;
        }

        public override void OnNegotiateSecurityResult(BlufiClient client, int status)
        {
            base.OnNegotiateSecurityResult(client, status);
        }

        public override void OnPostConfigureParams(BlufiClient client, int status)
        {
            base.OnPostConfigureParams(client, status);
        }

        public override void OnDeviceStatusResponse(BlufiClient client, int status, BlufiStatusResponse response)
        {
            base.OnDeviceStatusResponse(client, status, response);

            // Success wraps the response in BlufiStatus; failure completes with null, which
            // GetStatus passes on.
            if (status == STATUS_SUCCESS)
            {
                if (StatusCompletionSource != null)
                    StatusCompletionSource.TrySetResult(new BlufiStatus(response));
            }
            else
            {
                if (StatusCompletionSource != null)
                    StatusCompletionSource.TrySetResult(null);
            }
        }

        public override void OnDeviceScanResult(BlufiClient client, int status, List<BlufiScanResult> results)
        {
            base.OnDeviceScanResult(client, status, results);
            // Scan results are handed over on the UI thread; status and results are captured by
            // the closure.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (status == STATUS_SUCCESS)
                {
                    if (ConfigureWifiScanSource != null)
                        ConfigureWifiScanSource.TrySetResult(results);
                }
                else
                {
                    if (ConfigureWifiScanSource != null)
                        ConfigureWifiScanSource.TrySetResult(null);
                }
            });
        }

        public override void OnDeviceVersionResponse(BlufiClient client, int status, BlufiVersionResponse response)
        {
            base.OnDeviceVersionResponse(client, status, response);
        }

        public override void OnPostCustomDataResult(BlufiClient client, int status, byte[] data)
        {
            base.OnPostCustomDataResult(client, status, data);

            var serialNumber = data.GetSerialNumberFromBytes();

            // Only a failed post completes the serial source, with null; on success the value is
            // left to OnReceiveCustomData.
            if (status != STATUS_SUCCESS)
            {
                if (GetSerialNumberCompletionSource != null)
                    GetSerialNumberCompletionSource.TrySetResult(null);
            }
        }

        public override void OnReceiveCustomData(BlufiClient client, int status, byte[] data)
        {
            base.OnReceiveCustomData(client, status, data);

            var serialNumber = data.GetSerialNumberFromBytes();

            // The bytes are parsed before the status check; on failure the parsed value goes
            // unused and null is given instead.
            if (status == STATUS_SUCCESS)
            {
                if (GetSerialNumberCompletionSource != null)
                    GetSerialNumberCompletionSource.TrySetResult(serialNumber);
            }
            else
            {
                if (GetSerialNumberCompletionSource != null)
                    GetSerialNumberCompletionSource.TrySetResult(null);
            }
        }

        public override void OnError(BlufiClient client, int errCode)
        {
            base.OnError(client, errCode);
        }

        public override void OnConfigureResult(BlufiClient client, int status)
        {
            base.OnConfigureResult(client, status);

            // True on success and false otherwise; ConfigureWifi returns this value.
            if (status == STATUS_SUCCESS)
            {
                if (ConfigureWifiSource != null)
                    ConfigureWifiSource.SetResult(true);
            }
            else
            {
                if (ConfigureWifiSource != null)
                    ConfigureWifiSource.SetResult(false);
            }
        }

        protected virtual void OnCharacteristicDiscovered()
        {
            // Raised on the UI thread, the same way BlufiDevice posts its Changed event.
            Device.BeginInvokeOnMainThread(() =>
            {
                CharacteristicDiscovered?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
