/*
 * A page whose navigation bar shows the app's logo instead of a title, on the app's page
 * background.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Pages
{
    public class LogoHeaderPage : ContentPage
    {
        public LogoHeaderPage()
        {
            Style = Styles.ContentPageStyle;

            NavigationPage.SetTitleView(this, new Image
            {
                Source = "logo.png",
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
        }
    }
}
