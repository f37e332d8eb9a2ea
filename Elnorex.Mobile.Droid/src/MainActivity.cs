using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using AndroidX.AppCompat.App;
using Elnorex.Mobile;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Droid.Services;
using Elnorex.Services;
using Plugin.Fingerprint;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Uri = Android.Net.Uri;
using Android.Graphics;
using FormsAppCompatActivity = Xamarin.Forms.Platform.Android.FormsAppCompatActivity;
using TimeZoneService = Elnorex.Mobile.Droid.Services.TimeZoneService;

namespace Elnorex.Mobile.Droid
{
    /// <summary>
    /// The activity is locked to portrait. Listing ScreenSize and Orientation in
    /// ConfigurationChanges stops Android from recreating it on those changes. The intent filter
    /// lets browsable links with scheme dortadex and host open start it.
    /// </summary>
    [Activity(Label = "Dortadex", Icon = "@drawable/transparent", Theme = "@style/Theme.Elnorex", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, Exported = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "dortadex", DataHost = "open")]
    public class MainActivity : FormsAppCompatActivity
    {
        // Each typeface is loaded once from the app assets through the application context, when
        // the class is first used, and is shared by every activity instance.
        public static readonly Typeface FontAwesome = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "FontAwesome.otf");
        public static readonly Typeface MyriadProRegular = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "MyriadPro-Regular.otf");
        public static readonly Typeface MyriadProLight = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "MyriadPro-Light.otf");
        internal static readonly string PushChannelId = "dortadex_sensor_alerts";
        // Kept as fields so OnUserInteraction reaches the same instance passed to App.Init. The
        // null checks in OnCreate create each one once per activity instance.
        UserInteractionServiceDroid userInteractionService;
        BlufiService blufiService;

        protected override void OnCreate(Bundle bundle)
        {
            // Forces the light theme whatever the system dark mode setting is.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            
            // The resolver returns this activity, so fingerprint prompts attach to it.
            CrossFingerprint.SetCurrentActivityResolver(() => this);

            base.OnCreate(bundle);
            Platform.Init(this, bundle);
            IConfigureWifiService configureWifiService = null;
            
            // SDK 29 is Android 10; earlier releases get ConfigureWifiServiceOld instead.
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                configureWifiService = new ConfigureWifiService();
            } else
            {
                configureWifiService = new ConfigureWifiServiceOld();

            }

            if (userInteractionService == null)
            {
                userInteractionService = new UserInteractionServiceDroid();
            }

            if(blufiService == null)
            {
                blufiService = new BlufiService();
            }

            App.Init(
                configureWifiService,
                new Elnorex.Mobile.Services.PushNotificationService(),
                new TimeZoneService(),
                new TcpClientWrapper(),
                new HapticFeedbackService(),
                new DateTimeFormatter(),
                new Elnorex.Mobile.Services.BiometricService(),
                userInteractionService,
                blufiService
                );
            Xamarin.Forms.Forms.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            LoadApplication(new App());

            // Subscribed in each OnCreate and removed in OnDestroy, so a recreated activity does
            // not stack a second handler.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // A launch from a link carries the URI in Intent.Data. Links sent to an already
            // running activity arrive through OnNewIntent instead.
            if (Intent?.Data != null)
            {
                HandleCustomUrlScheme(Intent.Data);
            }
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);

            if (intent?.Data != null)
            {
                HandleCustomUrlScheme(intent.Data);
            }
        }

        protected override void OnDestroy()
        {
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            base.OnDestroy();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        // Forwards results to Xamarin.Essentials so its pending permission requests can complete.
        // The base method is not called.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        // Android calls this for each touch, key or trackball event, and each one is reported
        // through FireUserInteracted.
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            if(userInteractionService != null)
            {
                userInteractionService.FireUserInteracted();
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is only written to the console.
            Console.WriteLine(e.ExceptionObject);
        }


        private void HandleCustomUrlScheme(Uri uri)
        {
            var test = uri.ToString();
        }
    }
}
