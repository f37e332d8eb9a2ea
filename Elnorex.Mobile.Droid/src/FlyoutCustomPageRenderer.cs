/*
 * Registers a renderer for every Xamarin.Forms FlyoutPage on Android that, when web tabs are
 * enabled, limits which touches reach the drawer layout while the start drawer is closed.
 */
using Android.Content;
using AndroidX.DrawerLayout.Widget;
using Elnorex.Mobile;
using Elnorex.Mobile.Droid;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.FlyoutPage), typeof(FlyoutCustomPageRenderer))]
namespace Elnorex.Mobile.Droid
{
    public class FlyoutCustomPageRenderer : FlyoutPageRenderer
    {
        public FlyoutCustomPageRenderer(Context context) : base(context)
        {

        }

        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            if (ApplicationSettings.SupportWebTabs)
            {
                if (IsDrawerOpen((int)Android.Views.GravityFlags.Start))
                {
                    return base.OnTouchEvent(e);
                }
                else
                {
                    // While the drawer is closed, only Up and Down reach the base handler. Any
                    // other action, such as a Move from a swipe, closes the drawers and is
                    // consumed by returning true.
                    if (e.Action == Android.Views.MotionEventActions.Up || e.Action == Android.Views.MotionEventActions.Down)
                    {
                        return base.OnTouchEvent(e);
                    }
                    else
                    {
                        CloseDrawers();
                    }
                    return true;
                }
            }
            // With the setting off, every touch goes to the base renderer unchanged.
            return base.OnTouchEvent(e);
        }

    }
}
