// Stands in for Android: Android.App of Mono.Android (activities and their lifecycle, the application context, manifest attributes).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        /// <summary>The application context (there from process start, before any activity).</summary>
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// A screen of the app. Android.Host.AndroidHostRuntime drives its lifecycle (create, start, resume, pause, stop,
    /// destroy) as the system would; the On* methods are the activity's hooks.
    /// </summary>
    public class Activity : Context
    {
        ScreenOrientation requestedOrientation = ScreenOrientation.Unspecified;

        public Intent Intent { get; internal set; }

        public Window Window { get; } = new Window();

        internal bool IsFinishing { get; private set; }

        internal int ContentView { get; private set; }

        /// <summary>Locking portrait or landscape turns the display to match; other values leave it as it is.</summary>
        public ScreenOrientation RequestedOrientation
        {
            get => requestedOrientation;
            set
            {
                requestedOrientation = value;
                if (value == ScreenOrientation.Portrait)
                    DefaultDisplay.Rotation = SurfaceOrientation.Rotation0;
                else if (value == ScreenOrientation.Landscape)
                    DefaultDisplay.Rotation = SurfaceOrientation.Rotation90;
            }
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = layoutResID;
        }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Android.Host.AndroidHostRuntime.Finish(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>Called whenever the user touches or types while this activity is in front.</summary>
        public virtual void OnUserInteraction()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }
}
