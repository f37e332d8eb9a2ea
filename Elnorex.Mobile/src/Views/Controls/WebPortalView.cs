/*
 * Shows a page of the web portal inside the app. The address is RootUrl plus RelativePage, with the
 * organisation and the user's units as query parameters; the sign-in token (Token, or the cloud
 * API's own token) is handed to the page through its local storage once it has loaded. The page
 * calls the app through addresses of the form "jsbridge://method?arg1&arg2", which run the
 * JavascriptApi method of that name and pass its answer back to window.jsbridgeResult. While a
 * page loads IsBusy shows a spinner; when it fails, or the portal goes to a page whose address
 * lacks UrlCheck, an error is shown (with a close button that raises CloseButtonClicked when
 * ShowCloseButtonOnFailure is set).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class WebPortalView : ContentView, IDisposable
    {
        public const string BridgeScheme = "jsbridge";

        private readonly WebView _webView;
        private readonly ActivityIndicator _activityIndicator;
        private readonly StackLayout _failureLayout;
        private readonly Button _closeButton;
        private readonly JavascriptApi _javascriptApi = new JavascriptApi();
        private readonly Dictionary<string, string> _unitsOfMeasure = new Dictionary<string, string>();

        private ICloudApiClient _cloudApi;
        private string _rootUrl;
        private string _relativePage;
        private string _organizationId;
        private string _token;
        private bool _isDisposed;

        public event EventHandler CloseButtonClicked;

        public WebPortalView()
        {
            _webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _webView.Navigating += webView_Navigating;
            _webView.Navigated += webView_Navigated;

            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            _closeButton = new Button { Text = "Close", IsVisible = false };
            _closeButton.Clicked += (sender, args) => CloseButtonClicked?.Invoke(this, EventArgs.Empty);

            _failureLayout = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(20),
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = "The page could not be loaded. Please check your internet connection.", HorizontalTextAlignment = TextAlignment.Center },
                    new Button { Text = "Retry", Command = new Command(Reload) },
                    _closeButton
                }
            };

            var grid = new Grid();
            grid.Children.Add(_webView);
            grid.Children.Add(_activityIndicator);
            grid.Children.Add(_failureLayout);
            Content = grid;
        }

        public string RootUrl
        {
            get => _rootUrl;
            set
            {
                _rootUrl = value;
                Reload();
            }
        }

        public string RelativePage
        {
            get => _relativePage;
            set
            {
                _relativePage = value;
                Reload();
            }
        }

        public string OrganizationId
        {
            get => _organizationId;
            set
            {
                _organizationId = value;
                Reload();
            }
        }

        public string Token
        {
            get => _token;
            set
            {
                _token = value;
                _ = passTokenToPage();
            }
        }

        /// <summary>
        /// Part of the address every page of this view must have (e.g. "room-setup"); empty accepts
        /// any page of the portal.
        /// </summary>
        public string UrlCheck { get; set; }

        public bool ShowCloseButtonOnFailure { get; set; }

        /// <summary>
        /// The address the view shows (or null while RootUrl is not set).
        /// </summary>
        public string Url { get; private set; }

        public bool IsBusy
        {
            get => _activityIndicator.IsVisible;
            set => _activityIndicator.IsVisible = value;
        }

        public void SetCloudApi(ICloudApiClient cloudApi)
        {
            _cloudApi = cloudApi;
        }

        public void UpdateUOM(UnitOfMeasure temperature, UnitOfMeasure vpd, UnitOfMeasure tds, UnitOfMeasure lightLevel)
        {
            var unitsOfMeasure = new Dictionary<string, string>
            {
                ["temperatureUnit"] = ((int)temperature).ToString(),
                ["vpdUnit"] = ((int)vpd).ToString(),
                ["tdsUnit"] = ((int)tds).ToString(),
                ["lightLevelUnit"] = ((int)lightLevel).ToString()
            };

            if (unitsOfMeasure.All(u => _unitsOfMeasure.TryGetValue(u.Key, out var value) && value == u.Value))
                return;

            foreach (var unitOfMeasure in unitsOfMeasure)
                _unitsOfMeasure[unitOfMeasure.Key] = unitOfMeasure.Value;

            Reload();
        }

        /// <summary>
        /// Builds the address from the settings and loads it when it changed (or always, after a
        /// failure).
        /// </summary>
        public void Reload()
        {
            if (_isDisposed || string.IsNullOrWhiteSpace(_rootUrl))
                return;

            var url = BuildUrl(_rootUrl, _relativePage, _organizationId, _unitsOfMeasure);
            if (url == Url && !_failureLayout.IsVisible)
                return;

            Url = url;
            _failureLayout.IsVisible = false;
            IsBusy = true;
            _webView.Source = new UrlWebViewSource { Url = url };
        }

        public static string BuildUrl(string rootUrl, string relativePage, string organizationId, IDictionary<string, string> unitsOfMeasure)
        {
            var url = rootUrl.TrimEnd('/') + "/" + (relativePage ?? string.Empty).TrimStart('/');

            var parameters = new List<string>();
            if (!string.IsNullOrWhiteSpace(organizationId))
                parameters.Add("organizationId=" + Uri.EscapeDataString(organizationId));
            parameters.AddRange(unitsOfMeasure.OrderBy(u => u.Key).Select(u => u.Key + "=" + Uri.EscapeDataString(u.Value)));

            if (parameters.Count == 0)
                return url;

            return url + (url.Contains("?") ? "&" : "?") + string.Join("&", parameters);
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            _webView.Navigating -= webView_Navigating;
            _webView.Navigated -= webView_Navigated;
            _webView.Source = null;
        }

        private async void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!e.Url.StartsWith(BridgeScheme + "://", StringComparison.OrdinalIgnoreCase))
                return;

            e.Cancel = true;
            var result = await invokeBridge(e.Url);
            await _webView.EvaluateJavaScriptAsync($"window.jsbridgeResult && window.jsbridgeResult({jsString(result?.ToString())});");
        }

        private async void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            IsBusy = false;

            var isExpectedPage = string.IsNullOrWhiteSpace(UrlCheck) || e.Url?.Contains(UrlCheck) == true;
            var failed = e.Result != WebNavigationResult.Success || !isExpectedPage;

            _failureLayout.IsVisible = failed;
            _closeButton.IsVisible = failed && ShowCloseButtonOnFailure;

            if (!failed)
                await passTokenToPage();
        }

        private async Task passTokenToPage()
        {
            var token = string.IsNullOrEmpty(_token) ? _cloudApi?.AccessToken : _token;
            if (_isDisposed || string.IsNullOrEmpty(token) || Url == null)
                return;

            await _webView.EvaluateJavaScriptAsync($"localStorage.setItem('access_token', {jsString(token)});");
        }

        /// <summary>
        /// Runs the JavascriptApi method named by the address's host with the arguments of its
        /// query (separated by '&amp;'); unknown methods and wrong argument counts answer null.
        /// </summary>
        private async Task<object> invokeBridge(string url)
        {
            var uri = new Uri(url);
            var arguments = uri.Query.TrimStart('?')
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString)
                .Cast<object>()
                .ToArray();

            var method = typeof(JavascriptApi).GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == uri.Host && m.GetParameters().Length == arguments.Length
                                     && m.GetParameters().All(p => p.ParameterType == typeof(string)));
            if (method == null)
                return null;

            var result = method.Invoke(_javascriptApi, arguments);
            if (result is Task<bool> task)
                return await task;

            return result;
        }

        private static string jsString(string value)
            => value == null ? "null" : "'" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
    }
}
