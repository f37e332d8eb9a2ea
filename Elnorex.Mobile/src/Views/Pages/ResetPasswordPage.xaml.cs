/*
 * Builds the password-reset screen. A view model is created with app-wide services, plus an alert
 * handler and a page factory tied to this page, and is bound before the XAML loads. The
 * constructor flag is passed to the view model and also shows or hides both back-to-login labels.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Elnorex.Mobile.Views.Pages
{
    public partial class ResetPasswordPage : GradientContentPage
    {
        private readonly ResetPasswordViewModel _viewModel;

        public ResetPasswordPage(bool isFromLoginPage = true)
        {
            iOSSpecific.Page.SetUseSafeArea(this, true);

            _viewModel = new ResetPasswordViewModel(isFromLoginPage,
                                                    App.ApplicationService,
                                                    App.CloudApiClient,
                                                    new AlertHandler(this),
                                                    new PageFactory(Navigation));

            Title = "Reset Password";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            InitializeComponent();

            // The labels exist only after InitializeComponent has run, so these lines must follow
            // it.
            BackToLoginLabel1.IsVisible = isFromLoginPage;
            BackToLoginLabel2.IsVisible = isFromLoginPage;
        }

        protected override bool OnBackButtonPressed()
        {
            _viewModel.LogInCommand.Execute();
            // Returning true cancels the default back navigation, and the log-in command runs
            // instead.
            return true;
        }
    }
}
