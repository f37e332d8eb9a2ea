// Stands in for Android: Android.Views of Mono.Android (touch events, gravity, the display's rotation, window flags).
using System;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
    }

    /// <summary>One touch event.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    [Flags]
    public enum GravityFlags
    {
        Start = 8388611,
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The phone's screen; it turns when an activity locks an orientation (or when the user turns the phone).</summary>
    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024,
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    /// <summary>An activity's window; setting Attributes applies them (a full-screen window hides the status bar).</summary>
    public class Window : Java.Lang.Object
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        public WindowManagerLayoutParams Attributes
        {
            get => attributes;
            set
            {
                attributes = value ?? throw new ArgumentNullException(nameof(value));
                Android.Host.AndroidHostRuntime.Print((value.Flags & WindowManagerFlags.Fullscreen) != 0 ? "[window] status bar hidden" : "[window] status bar shown");
            }
        }
    }
}
