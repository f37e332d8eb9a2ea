// Stands in for Android: Android.Bluetooth and Android.Bluetooth.LE of Mono.Android. The phone's Bluetooth radio reaches
// the devices put in DevicesInRange; each device serves the GATT services it lists and advertises their UUIDs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        readonly BluetoothLeScanner scanner;

        BluetoothAdapter()
        {
            scanner = new BluetoothLeScanner(this);
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        /// <summary>Whether the radio is on (ANDROID_BLUETOOTH=off starts it off).</summary>
        public bool IsEnabled { get; set; } = Environment.GetEnvironmentVariable("ANDROID_BLUETOOTH") != "off";

        /// <summary>The devices within reach of the radio.</summary>
        public IList<BluetoothDevice> DevicesInRange { get; } = new List<BluetoothDevice>();

        /// <summary>The LE scanner; null while the radio is off.</summary>
        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? scanner : null;

        internal bool CanReach(BluetoothDevice device)
        {
            lock (DevicesInRange)
                return IsEnabled && DevicesInRange.Contains(device);
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        /// <summary>
        /// Android's BluetoothDevice has no public constructor and comes from the adapter; this
        /// stub builds a device directly from an address and a name.
        /// </summary>
        public BluetoothDevice(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }

        public string Name { get; }

        /// <summary>The GATT services the device serves.</summary>
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        /// <summary>Connects to the device's GATT server; the outcome comes to the callback.</summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            // context and autoConnect are ignored: the stub tries once, shortly after the call.
            // With autoConnect set, Android instead keeps waiting for the device to come in reach.
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect();
            return gatt;
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        /// <summary>
        /// Android's constructor takes a Java UUID and a service type; this stub parses a string
        /// and keeps no type.
        /// </summary>
        public BluetoothGattService(string uuid)
        {
            Uuid = Guid.Parse(uuid);
        }

        public Guid Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        public BluetoothGattCharacteristic(string uuid)
        {
            Uuid = Guid.Parse(uuid);
        }

        public Guid Uuid { get; }
    }

    public enum GattStatus
    {
        Success = 0,
        Failure = 257,
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connected = 2,
    }

    /// <summary>A GATT connection to a device. Its outcomes come to the callback later, off the main thread, as on a device.</summary>
    public class BluetoothGatt : Java.Lang.Object
    {
        const int MaxMtu = 517;
        readonly BluetoothGattCallback callback;
        volatile bool connected, discovered, closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
        }

        internal BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services => discovered ? Device.Services : new List<BluetoothGattService>();

        internal void Connect()
        {
            Later(() =>
            {
                connected = BluetoothAdapter.DefaultAdapter.CanReach(Device);
                callback.OnConnectionStateChange(this, connected ? GattStatus.Success : GattStatus.Failure,
                    connected ? ProfileState.Connected : ProfileState.Disconnected);
            });
        }

        public bool DiscoverServices()
        {
            if (!connected)
                return false;
            Later(() =>
            {
                discovered = true;
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public bool RequestMtu(int mtu)
        {
            if (!connected)
                return false;
            // Always reports success with the requested size capped at 517. On Android the result
            // also depends on what the remote device accepts.
            Later(() => callback.OnMtuChanged(this, Math.Min(mtu, MaxMtu), GattStatus.Success));
            return true;
        }

        public void Disconnect()
        {
            if (!connected)
                return;
            connected = false;
            discovered = false;
            Later(() => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
        }

        /// <summary>Ends the connection; the callback hears nothing more.</summary>
        public void Close()
        {
            closed = true;
            connected = false;
        }

        void Later(Action action)
        {
            Task.Run(() =>
            {
                if (!closed && callback != null)
                    action();
            });
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
        {
        }
    }
}

namespace Android.Bluetooth.LE
{
    /// <summary>
    /// Android also has Balanced and Opportunistic scan modes, which this stub lacks.
    /// </summary>
    public enum ScanMode
    {
        LowPower = 0,
        LowLatency = 2,
    }

    public enum ScanCallbackType
    {
        AllMatches = 1,
    }

    public enum ScanFailure
    {
        AlreadyStarted = 1,
    }

    /// <summary>
    /// Scans for advertising devices: while a scan runs it reports every matching device in range to its callback on the
    /// main thread, once a second (lower power modes every three seconds), as advertisements keep coming on a device.
    /// </summary>
    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        readonly BluetoothAdapter adapter;
        readonly HashSet<ScanCallback> scanning = new HashSet<ScanCallback>();

        internal BluetoothLeScanner(BluetoothAdapter adapter)
        {
            this.adapter = adapter;
        }

        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            var looper = Looper.MainLooper;
            lock (scanning)
            {
                if (!scanning.Add(callback))
                {
                    looper.Post(() => callback.OnScanFailed(ScanFailure.AlreadyStarted), 0);
                    return;
                }
            }
            var period = settings?.Mode == ScanMode.LowLatency ? 1000 : 3000;
            void Sweep()
            {
                lock (scanning)
                    if (!scanning.Contains(callback))
                        return;
                List<BluetoothDevice> found;
                lock (adapter.DevicesInRange)
                    found = adapter.DevicesInRange.Where(d => adapter.IsEnabled && (filters == null || filters.Count == 0 || filters.Any(f => f.Matches(d)))).ToList();
                foreach (var device in found)
                    callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(device));
                looper.Post(Sweep, period);
            }
            looper.Post(Sweep, 0);
        }

        public void StopScan(ScanCallback callback)
        {
            lock (scanning)
                scanning.Remove(callback);
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        ScanSettings(ScanMode mode)
        {
            Mode = mode;
        }

        internal ScanMode Mode { get; }

        public sealed class Builder : Java.Lang.Object
        {
            ScanMode mode = ScanMode.LowPower;

            public Builder SetScanMode(ScanMode scanMode)
            {
                mode = scanMode;
                return this;
            }

            public ScanSettings Build() => new ScanSettings(mode);
        }
    }

    public sealed class ScanFilter : Java.Lang.Object
    {
        readonly ParcelUuid serviceUuid;

        ScanFilter(ParcelUuid serviceUuid)
        {
            this.serviceUuid = serviceUuid;
        }

        /// <summary>
        /// This stub filters only by service UUID, checked against the services a device serves.
        /// Android's ScanFilter also filters by device name, address, manufacturer data and other
        /// fields.
        /// </summary>
        internal bool Matches(BluetoothDevice device) => serviceUuid == null || device.Services.Any(s => s.Uuid == serviceUuid.Uuid);

        public sealed class Builder : Java.Lang.Object
        {
            ParcelUuid serviceUuid;

            public Builder SetServiceUuid(ParcelUuid uuid)
            {
                serviceUuid = uuid;
                return this;
            }

            public ScanFilter Build() => new ScanFilter(serviceUuid);
        }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnBatchScanResults(IList<ScanResult> results)
        {
        }

        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }

        public virtual void OnScanFailed(ScanFailure errorCode)
        {
        }
    }

    public class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device)
        {
            Device = device;
        }

        public BluetoothDevice Device { get; }
    }
}
