/*
 * Vibrates the device once for the given number of milliseconds at default amplitude.
 */
using Android.Content;
using Android.OS;
using Elnorex.Mobile.Services;
using Application = Android.App.Application;

namespace Elnorex.Mobile.Droid.Services
{
    class HapticFeedbackService : IHapticFeedbackService
    {
        private readonly Context _context;

        public HapticFeedbackService()
        {
            this._context = Application.Context;
        }

        public void Vibrate(int milliseconds)
        {
            // On API 31 and later the vibrator comes from VibratorManager, and the method returns
            // without trying the older service even if none was found. Earlier versions use
            // VibratorService.
            if ((int)Build.VERSION.SdkInt >= 31)
            {
                if (this._context.GetSystemService(Context.VibratorManagerService) is VibratorManager vibratorManager
                    && vibratorManager.DefaultVibrator is var vibrator
                    && vibrator != null)
                {
                    vibrator.Vibrate(VibrationEffect.CreateOneShot(milliseconds, VibrationEffect.DefaultAmplitude));
                }
                return;
            }

            if (this._context.GetSystemService(Context.VibratorService) is Vibrator v)
            {
                v.Vibrate(VibrationEffect.CreateOneShot(milliseconds, VibrationEffect.DefaultAmplitude));
            }
        }
    }
}
