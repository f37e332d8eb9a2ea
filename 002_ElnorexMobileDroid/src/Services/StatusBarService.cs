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

        public StatusBarService()
        {
        }

        public void HideStatusBar()
        {
            if (Forms.Context is Activity activity)
            {
                var attributes = activity.Window.Attributes;
                _originalFlags = attributes.Flags;

                attributes.Flags |= WindowManagerFlags.Fullscreen;
                activity.Window.Attributes = attributes;
            }
        }

        public void ShowStatusBar()
        {
            if (Forms.Context is Activity activity)
            {
                var attrib = activity.Window.Attributes;
                attrib.Flags = _originalFlags;
                activity.Window.Attributes = attrib;
            }
        }
    }
}
