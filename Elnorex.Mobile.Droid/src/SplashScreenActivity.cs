/*
 * Launcher activity that shows a startup layout, opens MainActivity after 300 ms and finishes
 * itself once paused, so it does not stay in the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Elnorex.Mobile.Droid
{
    [Activity(Label = "Dortadex", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_round_launcher",
        MainLauncher = true,
        NoHistory = true,
        Theme = "@style/Theme.Splash",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Startup);
            new Handler(MainLooper).PostDelayed(() =>
            {
                StartActivity(new Android.Content.Intent(this, typeof(MainActivity)));
            }, 300);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Finishing here ends the splash once MainActivity covers it.
            Finish();
        }
    }
}
