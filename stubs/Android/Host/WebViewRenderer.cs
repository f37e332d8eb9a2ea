// Stands in for Xamarin.Forms.Platform.Android's WebViewRenderer and Android's WebView: a plain web view that loads the
// address of a shown WebView (its source set, or reloaded), prints "[web] <address> <status>" and tells the WebView
// how the load went (Navigating, then Navigated). It runs no script: script evaluation answers nothing.
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Android.Host
{
    sealed class WebViewRenderer
    {
        static readonly HttpClient http = new HttpClient();
        static readonly ConditionalWeakTable<WebView, WebViewRenderer> renderers = new ConditionalWeakTable<WebView, WebViewRenderer>();
        readonly WebView view;

        WebViewRenderer(WebView view)
        {
            this.view = view;
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    Load(WebNavigationEvent.NewPage);
            };
            view.ReloadRequested += (s, e) => Load(WebNavigationEvent.Refresh);
            view.EvaluateJavaScriptRequested += script => Task.FromResult<string>(null);
            Load(WebNavigationEvent.NewPage);
        }

        /// <summary>The web view is drawn (once): it loads its source now and whenever that changes.</summary>
        internal static void Show(WebView view)
        {
            if (!renderers.TryGetValue(view, out _))
                renderers.Add(view, new WebViewRenderer(view));
        }

        // A page that answers is loaded, whatever its status; one that can't be reached fails (or times out).
        async void Load(WebNavigationEvent navigationEvent)
        {
            var source = view.Source;
            var url = (source as UrlWebViewSource)?.Url;
            if (string.IsNullOrEmpty(url))
                return;
            var navigating = new WebNavigatingEventArgs(navigationEvent, source, url);
            view.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            string status;
            var result = WebNavigationResult.Success;
            try
            {
                using (var response = await http.GetAsync(url))
                    status = ((int)response.StatusCode).ToString();
            }
            catch (TaskCanceledException)
            {
                status = "timed out";
                result = WebNavigationResult.Timeout;
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is UriFormatException)
            {
                status = "failed: " + e.Message;
                result = WebNavigationResult.Failure;
            }
            AndroidHostRuntime.Print($"[web] {url} {status}");
            view.SendNavigated(new WebNavigatedEventArgs(navigationEvent, source, url, result));
        }
    }
}
