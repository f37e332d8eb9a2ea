// Stands in for the BluFi client library (Elnorex.Mobile.Droid.Blufi): its parameters, data and callbacks, as 002 uses them.
using System;
using Android.Bluetooth;

namespace Elnorex.Mobile.Droid.Blufi
{
    public static class BlufiParameter
    {
        /// <summary>Station mode: the controller joins a Wi-Fi network.</summary>
        public const int OP_MODE_STA = 1;

        /// <summary>The GATT service a BluFi device serves and advertises.</summary>
        public const string UUID_SERVICE_STRING = "0000ffff-0000-1000-8000-00805f9b34fb";

        internal const string UUID_WRITE_CHARACTERISTIC = "0000ff01-0000-1000-8000-00805f9b34fb";
        internal const string UUID_NOTIFICATION_CHARACTERISTIC = "0000ff02-0000-1000-8000-00805f9b34fb";
    }

    public class BlufiConfigureParams
    {
        public int OpMode { get; set; }
        public byte[] StaSSIDBytes { get; set; }
        public Java.Lang.String StaPassword { get; set; }
    }

    /// <summary>The controller's station state.</summary>
    public class BlufiStatusResponse
    {
        public bool IsStaConnectWifi { get; internal set; }
        public string StaBSSID { get; internal set; }
        public string StaSSID { get; internal set; }
        public string StaPassword { get; internal set; }
    }

    /// <summary>A network the controller sees.</summary>
    public class BlufiScanResult
    {
        public string SSID { get; internal set; }
    }

    public class BlufiVersionResponse
    {
    }

    /// <summary>Android 12's Bluetooth scan/connect permission; what it asks for is the platform's business.</summary>
    public class BluetoothSPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
    {
    }

    /// <summary>The answers of a BluFi device; a client calls each hook off the main thread.</summary>
    public abstract class BlufiCallback
    {
        public const int STATUS_SUCCESS = 0;

        /// <summary>The request could not reach the device (no prepared link).</summary>
        public const int CODE_NO_LINK = -1;

        /// <summary>The device refused the request.</summary>
        public const int CODE_REFUSED = -2;

        public virtual void OnGattPrepared(BlufiClient client, BluetoothGatt gatt, BluetoothGattService service, BluetoothGattCharacteristic writeChar, BluetoothGattCharacteristic notifyChar)
        {
        }

        public virtual void OnNegotiateSecurityResult(BlufiClient client, int status)
        {
        }

        public virtual void OnPostConfigureParams(BlufiClient client, int status)
        {
        }

        public virtual void OnConfigureResult(BlufiClient client, int status)
        {
        }

        public virtual void OnDeviceStatusResponse(BlufiClient client, int status, BlufiStatusResponse response)
        {
        }

        public virtual void OnDeviceScanResult(BlufiClient client, int status, System.Collections.Generic.List<BlufiScanResult> results)
        {
        }

        public virtual void OnDeviceVersionResponse(BlufiClient client, int status, BlufiVersionResponse response)
        {
        }

        public virtual void OnPostCustomDataResult(BlufiClient client, int status, byte[] data)
        {
        }

        public virtual void OnReceiveCustomData(BlufiClient client, int status, byte[] data)
        {
        }

        public virtual void OnError(BlufiClient client, int errCode)
        {
        }
    }

    /// <summary>
    /// The app's view of the GATT link: Connected/Disconnected as it comes and goes, CharacteristicDiscovered once the
    /// link's MTU is settled after the BluFi service was found (the link is then ready for requests).
    /// </summary>
    public class BlufiGattCallback : BluetoothGattCallback
    {
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler CharacteristicDiscovered;

        public bool IsConnected { get; private set; }

        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            IsConnected = status == GattStatus.Success && newState == ProfileState.Connected;
            (IsConnected ? Connected : Disconnected)?.Invoke(this, EventArgs.Empty);
        }

        public override void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
        {
            CharacteristicDiscovered?.Invoke(this, EventArgs.Empty);
        }
    }
}
