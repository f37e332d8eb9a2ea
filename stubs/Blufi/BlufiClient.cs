// Stands in for the BluFi client library (Elnorex.Mobile.Droid.Blufi): the client that talks to a BluFi device over GATT.
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Content;

namespace Elnorex.Mobile.Droid.Blufi
{
    /// <summary>
    /// Connects to a BluFi device and sends it requests; each answer comes to the BluFi callback later, off the main
    /// thread. The GATT events also go to the app's GATT callback. The device end is a BlufiController.
    /// </summary>
    public class BlufiClient
    {
        readonly Context context;
        readonly BluetoothDevice device;
        BluetoothGattCallback gattCallback;
        BlufiCallback blufiCallback;
        BluetoothGatt gatt;
        volatile bool prepared;

        public BlufiClient(Context context, BluetoothDevice device)
        {
            this.context = context;
            this.device = device ?? throw new ArgumentNullException(nameof(device));
        }

        public void SetGattCallback(BluetoothGattCallback callback) => gattCallback = callback;

        public void SetBlufiCallback(BlufiCallback callback) => blufiCallback = callback;

        public void Connect()
        {
            Close();
            gatt = device.ConnectGatt(context, false, new LinkCallback(this));
        }

        /// <summary>Asks the device to drop the link.</summary>
        public void RequestCloseConnection() => gatt?.Disconnect();

        public void Close()
        {
            prepared = false;
            gatt?.Close();
            gatt = null;
        }

        public void RequestDeviceStatus() => Send(
            controller => blufiCallback?.OnDeviceStatusResponse(this, BlufiCallback.STATUS_SUCCESS, controller.Status()),
            code => blufiCallback?.OnDeviceStatusResponse(this, code, null));

        public void RequestDeviceWifiScan() => Send(
            controller => blufiCallback?.OnDeviceScanResult(this, BlufiCallback.STATUS_SUCCESS,
                controller.Networks.Keys.Select(ssid => new BlufiScanResult { SSID = ssid }).ToList()),
            code => blufiCallback?.OnDeviceScanResult(this, code, null));

        /// <summary>Posts custom data; the device answers the command 0x01 with its serial number (ASCII).</summary>
        public void PostCustomData(byte[] data) => Send(
            controller =>
            {
                blufiCallback?.OnPostCustomDataResult(this, BlufiCallback.STATUS_SUCCESS, data);
                if (data != null && data.Length == 1 && data[0] == 0x01)
                    blufiCallback?.OnReceiveCustomData(this, BlufiCallback.STATUS_SUCCESS, Encoding.ASCII.GetBytes(controller.SerialNumber));
            },
            code => blufiCallback?.OnPostCustomDataResult(this, code, data));

        /// <summary>Sends station settings; the device takes them (and joins that network if it can) or refuses other modes.</summary>
        public void Configure(BlufiConfigureParams parameters) => Send(
            controller =>
            {
                blufiCallback?.OnPostConfigureParams(this, BlufiCallback.STATUS_SUCCESS);
                if (parameters.OpMode != BlufiParameter.OP_MODE_STA || parameters.StaSSIDBytes == null)
                {
                    blufiCallback?.OnConfigureResult(this, BlufiCallback.CODE_REFUSED);
                    return;
                }
                controller.Configure(Encoding.UTF8.GetString(parameters.StaSSIDBytes), parameters.StaPassword?.ToString());
                blufiCallback?.OnConfigureResult(this, BlufiCallback.STATUS_SUCCESS);
            },
            code =>
            {
                blufiCallback?.OnPostConfigureParams(this, code);
                blufiCallback?.OnConfigureResult(this, code);
            });

        // A request reaches the device only over a prepared link; the answer (or the failure) comes back later.
        void Send(Action<BlufiController> answer, Action<int> failed)
        {
            var controller = prepared ? BlufiController.At(device.Address) : null;
            Task.Run(() =>
            {
                if (controller != null && prepared)
                    answer(controller);
                else
                {
                    blufiCallback?.OnError(this, BlufiCallback.CODE_NO_LINK);
                    failed(BlufiCallback.CODE_NO_LINK);
                }
            });
        }

        /// <summary>Passes GATT events to the app's callback and prepares the link: services, then the BluFi characteristics.</summary>
        sealed class LinkCallback : BluetoothGattCallback
        {
            readonly BlufiClient client;

            public LinkCallback(BlufiClient client)
            {
                this.client = client;
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                client.gattCallback?.OnConnectionStateChange(gatt, status, newState);
                if (status == GattStatus.Success && newState == ProfileState.Connected)
                    gatt.DiscoverServices();
                else
                    client.prepared = false;
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                client.gattCallback?.OnServicesDiscovered(gatt, status);
                var service = gatt.Services.FirstOrDefault(s => s.Uuid == Guid.Parse(BlufiParameter.UUID_SERVICE_STRING));
                var write = service?.Characteristics.FirstOrDefault(c => c.Uuid == Guid.Parse(BlufiParameter.UUID_WRITE_CHARACTERISTIC));
                var notify = service?.Characteristics.FirstOrDefault(c => c.Uuid == Guid.Parse(BlufiParameter.UUID_NOTIFICATION_CHARACTERISTIC));
                client.prepared = write != null && notify != null;
                client.blufiCallback?.OnGattPrepared(client, gatt, service, write, notify);
            }

            public override void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
            {
                client.gattCallback?.OnMtuChanged(gatt, mtu, status);
            }
        }
    }
}
