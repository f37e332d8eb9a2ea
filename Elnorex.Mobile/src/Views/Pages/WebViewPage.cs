/*
 * Shows one web address in a WebView that fills the whole page, and keeps that address in Url.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Elnorex.Mobile.Views.Pages
{
    public class WebViewPage : ContentPage
    {
        public string Url { get; private set; }

        /// <summary>
        /// When only a title is given, the page opens the default address.
        /// </summary>
        public WebViewPage(string title, string url = "http://www.company-site.example/")
        {
            // On iOS, this keeps content inside the safe area, clear of the notch and status bar.
            iOSSpecific.Page.SetUseSafeArea(this, true);

            Url = url;

            Title = title;

            var webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = new UrlWebViewSource { Url = url }
            };

            Content = webView;
        }
    }
}
