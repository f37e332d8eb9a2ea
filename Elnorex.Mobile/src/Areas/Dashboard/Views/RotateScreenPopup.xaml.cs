/*
 * Shows a fixed-size popup that plays a looping Lottie animation from a bundled JSON file above
 * the content already in stackLayout. When the popup is dismissed, the animation view is taken out
 * of the layout again, and the tap handler dismisses the popup.
 */
using SkiaSharp.Extended.UI.Controls;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotateScreenPopup : Popup
    {
        private SKLottieView lottieView;

        public RotateScreenPopup()
        {
            InitializeComponent();

            Size = new Size(350, 360);
            // The animation is built in code and is not declared with the rest of the content.
            // RepeatCount -1 together with Restart replays it from the start for as long as it is
            // shown.
            lottieView = new SKLottieView()
            {
                Source = SKLottieImageSource.FromFile("rotate_animation.json"),
                RepeatCount = -1,
                RepeatMode = SKLottieRepeatMode.Restart,
                WidthRequest = 250,
                HeightRequest = 250,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsAnimationEnabled = true,
            };

            // Index 0 puts the animation above the existing children. This needs
            // InitializeComponent to have run first, so that stackLayout exists.
            stackLayout.Children.Insert(0, lottieView);
            Dismissed += rotateScreenPopup_Dismissed;
        }

        private void rotateScreenPopup_Dismissed(object sender, PopupDismissedEventArgs e)
        {
            if (lottieView != null)
            {
                stackLayout.Children.Remove(lottieView);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Dismiss();
        }
    }
}
