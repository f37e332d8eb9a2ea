/*
 * The login page: e-mail and password, fingerprint or face login, the demo account and the way to
 * reset a forgotten password. When it first appears it logs in with the stored token, if it is
 * still valid.
 */
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : GradientContentPage
    {
        private readonly LoginViewModel _viewModel;
        private bool _started;

        public LoginPage()
        {
            _viewModel = new LoginViewModel(new LoginService(App.CloudApiClient, App.ApplicationService),
                                            App.CloudApiClient,
                                            App.ApplicationService,
                                            new AlertHandler(this),
                                            new PageFactory(Navigation),
                                            App.BiometricService);
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_started)
                return;

            _started = true;
            await _viewModel.Start();
        }
    }
}
