/*
 * Drives the terms-of-service screen. A view-supplied WebView reports navigation results, which
 * switch between loading, page and retry states through three change-notifying flags. Accepting
 * records acceptance and swaps the main page to login; declining only shows an alert. Retrying
 * resets to the loading state and reloads the page, and the next Navigated event decides the state
 * again.
 */
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    internal class TermsOfServiceViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IPageFactory _pageFactory;
        private readonly IAlertHandler _alertHandler;

        private WebView _webView;
        private bool _showLoading;
        private bool _showWebView;
        private bool _showRetry;

        public AsyncCommand AcceptCommand { get; }
        public AsyncCommand DeclineCommand { get; }
        public Command RetryCommand { get; }

        /// <summary>
        /// Set only from the constructor, so it raises no change notification.
        /// </summary>
        public bool CanAcceptOrReject { get; private set; }
        public bool ShowWebView
        {
            get => _showWebView;
            set
            {
                if (_showWebView != value)
                {
                    _showWebView = value;
                    OnPropertyChanged(nameof(ShowWebView));
                }
            }
        }

        public bool ShowLoading
        {
            get => _showLoading;
            set
            {
                if (_showLoading != value)
                {
                    _showLoading = value;
                    OnPropertyChanged(nameof(ShowLoading));
                }
            }
        }

        public bool ShowRetry
        {
            get => _showRetry;
            set
            {
                if (_showRetry != value)
                {
                    _showRetry = value;
                    OnPropertyChanged(nameof(ShowRetry));
                }
            }
        }

        public WebView WebView
        {
            get => _webView;
            set
            {
                if (_webView != value)
                {
                    // The handler moves from the old view to the new one, so only the current view
                    // drives the state and a replaced view does not keep this model subscribed.
                    if (_webView != null) _webView.Navigated -= webView_Navigated;
                    _webView = value;
                    if (_webView != null) _webView.Navigated += webView_Navigated;
                }
            }
        }

        public TermsOfServiceViewModel(IApplicationService applicationService = null,
            IPageFactory pageFactory = null,
            IAlertHandler alertHandler = null,
            bool canAcceptOrReject = true)
        {
            _applicationService = applicationService;
            _pageFactory = pageFactory;
            _alertHandler = alertHandler;
            CanAcceptOrReject = canAcceptOrReject;
            // Starts in the loading state until the first Navigated event arrives.
            ShowWebView = false;
            ShowRetry = false;
            ShowLoading = true;

            AcceptCommand = new AsyncCommand(accept);
            DeclineCommand = new AsyncCommand(decline);
            RetryCommand = new Command(retry);
        }

        private void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Only Success shows the page; cancel, failure, timeout and any other result fall
            // through to the retry state.
            switch (e.Result)
            {
                case WebNavigationResult.Success:
                    ShowLoading = false;
                    ShowWebView = true;
                    return;
                case WebNavigationResult.Cancel:
                case WebNavigationResult.Failure:
                case WebNavigationResult.Timeout:
                default:
                    break;
            }

            ShowWebView = false;
            ShowLoading = false;
            ShowRetry = true;
        }

        private async Task accept()
        {
            // Requires both the application service and the page factory to have been supplied,
            // since the constructor lets either be null.
            _applicationService.TermsOfServiceAccepted = true;
            _applicationService.MainPage = _pageFactory.GetLoginPage();
        }

        private async Task decline()
        {
            // Declining leaves the page as it is; only the prompt is shown.
            await _alertHandler.DisplayAlert(Resources.DialogPrompts.AcceptTermsOfService);
        }

        private void retry()
        {
            // With no WebView attached nothing changes, so the retry state stays visible.
            if (WebView == null)
                return;

            ShowWebView = false;
            ShowRetry = false;
            ShowLoading = true;
            // The flags are reset before Reload so the loading state shows while the next
            // navigation runs.
            WebView.Reload();
        }
    }
}
