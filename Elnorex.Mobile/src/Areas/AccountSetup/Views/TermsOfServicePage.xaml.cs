/*
 * Shows the terms of service in a web view managed by the view model. The hardware back button is
 * blocked while the terms still wait to be accepted or rejected.
 */
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    public partial class TermsOfServicePage : GradientContentPage
    {
        TermsOfServiceViewModel viewModel;
        public TermsOfServicePage(bool fromAboutPage = false)
        {
            viewModel = new TermsOfServiceViewModel(App.ApplicationService, new PageFactory(Navigation), new AlertHandler(this), !fromAboutPage);
            BindingContext = viewModel;
            InitializeComponent();
            // webView exists only after InitializeComponent, so it is passed to the view model
            // afterwards.
            viewModel.WebView = webView;
        }

        protected override bool OnBackButtonPressed()
        {
            if (viewModel.CanAcceptOrReject)
            {
                // Returning true consumes the back press, so the page can't be left until a choice
                // is made.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
