// Stands in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that hosts a Forms application, the flyout
// renderer base and the renderer export attribute, as 002 calls them.
using System;
using Android.Host;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was initialised with.</summary>
        public static global::Android.Content.Context Context { get; private set; }

        /// <summary>Installs the Android platform of Xamarin.Forms: see Android.Host.AndroidPlatform.</summary>
        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Context = activity ?? throw new ArgumentNullException(nameof(activity));
            AndroidPlatform.Install();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that shows a Forms application: it makes it the current application, shows its pages, and passes
    /// the activity's lifecycle on (first start: SendStart; stop: SendSleep; resume after a stop: SendResume).
    /// </summary>
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        bool started, asleep;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            AndroidPlatform.Show(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application != null && !started)
            {
                started = true;
                application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application != null && asleep)
            {
                asleep = false;
                application.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (application != null && started)
            {
                asleep = true;
                application.SendSleep();
            }
        }
    }

    public class FlyoutPageRenderer : DrawerLayout
    {
        public FlyoutPageRenderer(global::Android.Content.Context context) : base(context)
        {
        }
    }
}
