/*
 * Reports and sets screen orientation for the Android app and is registered with the Xamarin.Forms
 * dependency service. Reading uses the default display's rotation. Setting changes
 * RequestedOrientation on the current MainActivity, and each setter does nothing when
 * Forms.Context is not a MainActivity.
 */
using Android.Content.PM;
using Android.Runtime;
using Elnorex.Mobile.Services;
using Xamarin.Forms;

using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(Elnorex.Mobile.Droid.Services.DeviceOrientationService))]
namespace Elnorex.Mobile.Droid.Services
{
    public class DeviceOrientationService : IDeviceOrientation
    {
        public DeviceOrientations GetOrientation()
        {
            var surfaceOrientation = Application.Context.GetSystemService(Android.Content.Context.WindowService)
               .JavaCast<Android.Views.IWindowManager>()
               .DefaultDisplay.Rotation;

            // Rotations of 90 or 270 degrees count as landscape and 0 or 180 count as portrait,
            // which treats the display's natural orientation as portrait.
            return ((surfaceOrientation == Android.Views.SurfaceOrientation.Rotation90
                    || surfaceOrientation == Android.Views.SurfaceOrientation.Rotation270))
                        ? DeviceOrientations.Landscape : DeviceOrientations.Portrait;
        }

        public bool SupportsSensorRotation()
        {
            // The presence of an accelerometer is taken as the ability to rotate with the sensor.
            return Application.Context.PackageManager.HasSystemFeature("android.hardware.sensor.accelerometer");
        }

        public void LockPortrait()
        {
            if (Forms.Context is MainActivity mainActivity)
            {
                mainActivity.RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        public void LockLandscape()
        {
            if (Forms.Context is MainActivity mainActivity)
            {
                mainActivity.RequestedOrientation = ScreenOrientation.Landscape;
            }
        }

        public void SetAutoRotateMode()
        {
            if (Forms.Context is MainActivity mainActivity)
            {
                mainActivity.RequestedOrientation = ScreenOrientation.Sensor;
            }
        }

        public bool IsAutoRotateMode()
        {
            if (Forms.Context is MainActivity mainActivity)
            {
                // Only Sensor counts as auto-rotate; other sensor-based modes return false.
                return mainActivity.RequestedOrientation == ScreenOrientation.Sensor;
            }
            return false;
        }
    }
}
