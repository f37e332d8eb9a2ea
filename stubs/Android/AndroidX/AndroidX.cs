// Stands in for Android: the AndroidX bindings (AppCompat, DrawerLayout, Core) that 002 and Xamarin.Forms.Platform.Android use.
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }

    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        /// <summary>The night mode of every activity of the app; the Forms platform reads it as the requested theme.</summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>
    /// A layout with a drawer at its start edge: a swipe (a move after a touch down) pulls the drawer open, and a tap
    /// while it is open closes it. OnTouchEvent answers whether the layout took the event.
    /// </summary>
    public class DrawerLayout : Java.Lang.Object
    {
        bool open, swiping;

        public DrawerLayout(Context context)
        {
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    swiping = false;
                    return true;
                case MotionEventActions.Move:
                    if (!open)
                        open = swiping = true;
                    return true;
                case MotionEventActions.Up:
                    if (open && !swiping)
                        CloseDrawers();
                    swiping = false;
                    return true;
                default:
                    return false;
            }
        }

        public bool IsDrawerOpen(int drawerGravity) => open && drawerGravity == (int)GravityFlags.Start;

        public void CloseDrawers()
        {
            open = false;
        }
    }
}

namespace AndroidX.Core.View
{
    /// <summary>Present so that `using AndroidX.Core.View;` resolves; 002 uses nothing from it.</summary>
    static class NamespaceAnchor
    {
    }
}

namespace Java.Net
{
    /// <summary>Present so that `using Java.Net;` resolves; 002 uses nothing from it.</summary>
    static class NamespaceAnchor
    {
    }
}
