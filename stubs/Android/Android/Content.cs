// Stands in for Android: Android.Content, Android.Content.PM and Android.Content.Res of Mono.Android
// (context and its system services, intents, broadcasts, package features).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    /// <summary>
    /// What the app can reach of the device. Every context of the app shares the one device: its system services,
    /// its registered broadcast receivers, its package manager.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string WindowService = "window";
        public const string VibratorService = "vibrator";
        public const string VibratorManagerService = "vibrator_manager";

        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly WifiManager wifi = new WifiManager();
        static readonly ConnectivityManager connectivity = new ConnectivityManager(wifi);
        static readonly Vibrator vibrator = new Vibrator();
        static readonly DeviceWindowManager window = new DeviceWindowManager();
        static readonly PackageManager packageManager = new PackageManager();
        static readonly AssetManager assets = new AssetManager();

        internal static Display DefaultDisplay => window.DefaultDisplay;

        public AssetManager Assets => assets;

        public PackageManager PackageManager => packageManager;

        public Looper MainLooper => Looper.MainLooper;

        /// <summary>The device's service of that name, or null where the device (or its API level) has none.</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WifiService: return wifi;
                case ConnectivityService: return connectivity;
                case WindowService: return window;
                case VibratorService: return vibrator;
                case VibratorManagerService: return (int)Build.VERSION.SdkInt >= 31 ? new VibratorManager(vibrator) : null;
                default: return null;
            }
        }

        /// <summary>Registers a receiver for the filter's actions; there are no sticky broadcasts, so it returns null.</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags)
        {
            lock (receivers)
                receivers.Add((receiver ?? throw new ArgumentNullException(nameof(receiver)), filter));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.receiver == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver, nameof(receiver));
            }
        }

        /// <summary>Delivers the intent, on the main thread, to every receiver registered for its action.</summary>
        internal void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (receivers)
                targets = receivers.Where(r => r.filter.Actions.Contains(intent.Action)).Select(r => r.receiver).ToList();
            foreach (var receiver in targets)
                MainLooper.Post(() => receiver.OnReceive(this, intent), 0);
        }

        public void StartActivity(Intent intent)
        {
            Android.Host.AndroidHostRuntime.StartActivity(intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        internal Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ActivityType = type ?? throw new ArgumentNullException(nameof(type));
        }

        internal string Action { get; }

        internal Type ActivityType { get; }

        public Android.Net.Uri Data { get; internal set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        internal List<string> Actions { get; } = new List<string>();
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantWriteUriPermission = 2,
    }

    sealed class DeviceWindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    /// <summary>The device's hardware features (a phone with an accelerometer, Bluetooth LE and Wi-Fi).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public ISet<string> SystemFeatures { get; } = new HashSet<string>
        {
            "android.hardware.sensor.accelerometer",
            "android.hardware.bluetooth_le",
            "android.hardware.wifi",
        };

        public bool HasSystemFeature(string name) => SystemFeatures.Contains(name);
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's packaged assets (this build packages none).</summary>
    public class AssetManager : Java.Lang.Object
    {
    }
}
