// Stands in for Android: Android.OS of Mono.Android (bundle, build level, main looper and handler, vibrator, parcel uuid).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>Saved instance state (a fresh start passes none).</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        Q = 29,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device's API level: ANDROID_SDK_INT, else 33 (Android 13).</summary>
            public static BuildVersionCodes SdkInt { get; set; } =
                int.TryParse(Environment.GetEnvironmentVariable("ANDROID_SDK_INT"), out var level) ? (BuildVersionCodes)level : BuildVersionCodes.Tiramisu;
        }
    }

    /// <summary>
    /// A thread's message queue. The main looper belongs to the thread that prepared it; whoever owns that thread pumps it
    /// (see Android.Host.AndroidHostRuntime). Messages run in due-time order; while one runs, the thread's
    /// SynchronizationContext posts back to this queue, so awaits on the main thread resume there as on a device.
    /// </summary>
    public sealed class Looper
    {
        static readonly object mainGate = new object();
        static Looper main;

        readonly object gate = new object();
        readonly SortedDictionary<(long due, long seq), Action> messages = new SortedDictionary<(long, long), Action>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly SynchronizationContext context;
        long seq;

        Looper(Thread thread)
        {
            Thread = thread;
            context = new LooperSynchronizationContext(this);
        }

        /// <summary>The main looper; prepared on the calling thread if no thread has prepared one.</summary>
        public static Looper MainLooper
        {
            get
            {
                lock (mainGate)
                    return main ?? (main = new Looper(Thread.CurrentThread));
            }
        }

        /// <summary>
        /// Makes the calling thread the main thread, with a new, empty queue (a new process); awaits on it resume on it.
        /// </summary>
        public static void PrepareMainLooper()
        {
            lock (mainGate)
                main = new Looper(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(main.context);
        }

        internal Thread Thread { get; }

        internal void Post(Action action, long delayMillis)
        {
            lock (gate)
            {
                messages.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), seq++), action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the next message once it is due, waiting up to <paramref name="timeout"/>; false if none ran.</summary>
        internal bool RunNext(TimeSpan timeout)
        {
            if (Thread.CurrentThread != Thread)
                throw new InvalidOperationException("Only the looper's own thread can run its messages.");
            var deadline = clock.ElapsedMilliseconds + (long)timeout.TotalMilliseconds;
            Action action;
            lock (gate)
            {
                while (true)
                {
                    var now = clock.ElapsedMilliseconds;
                    long wait = deadline - now;
                    if (messages.Count > 0)
                    {
                        using (var first = messages.GetEnumerator())
                        {
                            first.MoveNext();
                            if (first.Current.Key.due <= now)
                            {
                                action = first.Current.Value;
                                messages.Remove(first.Current.Key);
                                break;
                            }
                            wait = Math.Min(wait, first.Current.Key.due - now);
                        }
                    }
                    if (now >= deadline)
                        return false;
                    Monitor.Wait(gate, TimeSpan.FromMilliseconds(Math.Max(1, wait)));
                }
            }
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return true;
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state), 0);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == looper.Thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    looper.Post(() => { try { d(state); } finally { done.Set(); } }, 0);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>Posts work to a looper's queue.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Post(action, delayMillis);
            return true;
        }
    }

    public sealed class ParcelUuid : Java.Lang.Object
    {
        ParcelUuid(Guid uuid)
        {
            Uuid = uuid;
        }

        internal Guid Uuid { get; }

        /// <summary>Parses a UUID string; a malformed one throws, as on a device.</summary>
        public static ParcelUuid FromString(string uuid)
        {
            return new ParcelUuid(Guid.Parse(uuid));
        }
    }

    public sealed class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;

        VibrationEffect(long milliseconds)
        {
            Milliseconds = milliseconds;
        }

        internal long Milliseconds { get; }

        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude)
        {
            if (milliseconds <= 0)
                throw new ArgumentException("Timing must be positive.", nameof(milliseconds));
            if (amplitude != DefaultAmplitude && (amplitude < 1 || amplitude > 255))
                throw new ArgumentException("Amplitude must be between 1 and 255, or DefaultAmplitude.", nameof(amplitude));
            return new VibrationEffect(milliseconds);
        }
    }

    /// <summary>The device's vibrator motor: it reports each vibration on the host's output.</summary>
    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(VibrationEffect vibe)
        {
            if (vibe == null)
                throw new ArgumentNullException(nameof(vibe));
            Android.Host.AndroidHostRuntime.Print($"[vibrate] {vibe.Milliseconds} ms");
        }
    }

    public class VibratorManager : Java.Lang.Object
    {
        internal VibratorManager(Vibrator defaultVibrator)
        {
            DefaultVibrator = defaultVibrator;
        }

        public Vibrator DefaultVibrator { get; }
    }
}
