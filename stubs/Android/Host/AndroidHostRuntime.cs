// Stands in for Android: the system's part in running the app (process start, activity lifecycle, the main thread's
// message loop) and the screen, which here is the host's output: each page shown and each dialog answered is printed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;

namespace Android.Host
{
    public static class AndroidHostRuntime
    {
        static readonly object printing = new object();
        static readonly List<Activity> activities = new List<Activity>();
        static volatile bool quit;

        /// <summary>Where the screen is printed.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>The user's next answers to dialogs, in order (see AndroidPlatform for how each kind reads them).</summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>The page on screen.</summary>
        public static Page CurrentPage { get; internal set; }

        /// <summary>The activity in front.</summary>
        public static Activity CurrentActivity => activities.LastOrDefault();

        public static void Print(string line)
        {
            lock (printing)
                Out.WriteLine(line);
        }

        /// <summary>
        /// Starts the app's process on the calling thread, which becomes its main thread, and launches the activity
        /// (with the link it was opened with, if any).
        /// </summary>
        public static Activity Start(Type activityType, string data = null)
        {
            Looper.PrepareMainLooper();
            activities.Clear();
            CurrentPage = null;
            quit = false;
            var intent = new Intent(Android.App.Application.Context, activityType);
            if (data != null)
                intent.Data = new Android.Net.Uri(data);
            return Launch(intent);
        }

        /// <summary>Runs the next main-thread message once due, waiting up to <paramref name="wait"/>; false if none ran.</summary>
        public static bool RunOne(TimeSpan wait) => Looper.MainLooper.RunNext(wait);

        /// <summary>Pumps the main thread until the condition holds (true) or the time is up (false).</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                var left = timeout - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    return false;
                RunOne(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
            return true;
        }

        /// <summary>Pumps the main thread until the app quits or the token is cancelled.</summary>
        public static void Run(CancellationToken cancellationToken)
        {
            while (!quit && !cancellationToken.IsCancellationRequested)
                RunOne(TimeSpan.FromMilliseconds(100));
        }

        public static void Quit()
        {
            quit = true;
        }

        /// <summary>The user leaves the app (home button): the front activity pauses and stops.</summary>
        public static void MoveToBackground()
        {
            CurrentActivity?.PerformPause();
            CurrentActivity?.PerformStop();
        }

        /// <summary>The user comes back to the app: the front activity restarts and resumes.</summary>
        public static void BringToForeground()
        {
            CurrentActivity?.PerformRestart();
            CurrentActivity?.PerformStart();
            CurrentActivity?.PerformResume();
        }

        internal static void StartActivity(Intent intent) => Looper.MainLooper.Post(() => Launch(intent), 0);

        internal static void Finish(Activity activity) => Looper.MainLooper.Post(() =>
        {
            if (!activities.Contains(activity))
                return;
            if (activity == CurrentActivity)
            {
                activity.PerformPause();
                activities.Remove(activity);
                BringToForeground();
                activity.PerformStop();
            }
            else
                activities.Remove(activity);
            activity.PerformDestroy();
            if (activities.Count == 0)
                Quit();
        }, 0);

        // The front activity pauses, the new one is created, started and resumed, then the old one stops
        // (and goes if it was finishing).
        static Activity Launch(Intent intent)
        {
            var previous = CurrentActivity;
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activity.Intent = intent;
            activities.Add(activity);
            Print($"[activity] {activity.GetType().Name}");
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null)
            {
                previous.PerformStop();
                if (previous.IsFinishing)
                {
                    activities.Remove(previous);
                    previous.PerformDestroy();
                }
            }
            return activity;
        }
    }
}
