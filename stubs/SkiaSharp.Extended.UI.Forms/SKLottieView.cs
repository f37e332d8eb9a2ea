// Stands in for SkiaSharp.Extended.UI.Controls.SKLottieView, SKLottieImageSource and SKLottieRepeatMode: a view
// that holds a Lottie animation file and how it repeats; nothing draws it on this machine.
using Xamarin.Forms;

namespace SkiaSharp.Extended.UI.Controls
{
    public class SKLottieView : View
    {
        public SKLottieImageSource Source { get; set; }

        public int RepeatCount { get; set; }

        public SKLottieRepeatMode RepeatMode { get; set; }

        public bool IsAnimationEnabled { get; set; }
    }

    public class SKLottieImageSource
    {
        SKLottieImageSource(string file)
        {
            File = file;
        }

        public string File { get; }

        public static SKLottieImageSource FromFile(string file) => new SKLottieImageSource(file);
    }

    public enum SKLottieRepeatMode
    {
        Restart
    }
}
