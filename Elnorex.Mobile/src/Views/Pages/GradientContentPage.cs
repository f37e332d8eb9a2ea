/*
 * Content page that keeps its content inside the iOS safe area and sets the shared gradient
 * background color from ApplicationSettings.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Elnorex.Mobile.Views.Pages
{
    public class GradientContentPage : ContentPage
    {
        public GradientContentPage()
        {
            // This is an iOS platform-specific setting, so other platforms ignore it.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            this.BackgroundColor = ApplicationSettings.GradientBackgroundColor;
        }
    }
}
