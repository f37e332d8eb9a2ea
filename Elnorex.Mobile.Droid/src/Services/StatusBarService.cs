/*
 * Hides and restores the Android status bar by toggling the window's Fullscreen flag. The flags in
 * force before the first hide are saved, and ShowStatusBar restores them all at once, but only
 * while a hide is outstanding.
 */
using Android.App;
using Xamarin.Forms;
using Elnorex.Mobile.Services;
using Android.Views;

[assembly: Xamarin.Forms.Dependency(typeof(Elnorex.Mobile.Droid.Services.StatusBarService))]
namespace Elnorex.Mobile.Droid.Services
{
    public class StatusBarService : IStatusBarService
    {
        private WindowManagerFlags _originalFlags;
        private bool _isHidden;

        public StatusBarService()
        {
        }

        public void HideStatusBar()
        {
            if (Forms.Context is Activity activity)
            {
                var attributes = activity.Window.Attributes;
                // Only the first of repeated hides saves the flags, so a later hide does not
                // overwrite them with the fullscreen state.
                if (!_isHidden)
                {
                    _originalFlags = attributes.Flags;
                    _isHidden = true;
                }

                attributes.Flags |= WindowManagerFlags.Fullscreen;
                activity.Window.Attributes = attributes;
            }
        }

        public void ShowStatusBar()
        {
            if (Forms.Context is Activity activity)
            {
                var attrib = activity.Window.Attributes;
                if (!_isHidden)
                    return;
                attrib.Flags = _originalFlags;
                _isHidden = false;
                activity.Window.Attributes = attrib;
            }
        }
    }
}
