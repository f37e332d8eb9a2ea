/*
 * Preferences screen bound to a PreferencesViewModel that receives the application and biometric
 * services, navigation, an alert handler and a page factory. The constructor fills read-only
 * labels for app version, cloud API host and signed-in email, and wires tap commands that push the
 * reset-password, terms-of-service and delete-account pages. The view model reloads each time the
 * page appears. Every view model property change is passed to the SaveDeletePage base through
 * OnChanged along with IsSaving, and the base's delete toolbar item is turned off.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Forms;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    public partial class PreferencesPage : SaveDeletePage
    {
        private readonly PreferencesViewModel _viewModel;

        public PreferencesPage()
        {
            Title = "Preferences";
            Style = Styles.ContentPageStyle;

            _viewModel = new PreferencesViewModel(
                App.ApplicationService,
                Navigation,
                new AlertHandler(this),
                App.BiometricService,
                new PageFactory(Navigation));
            // Set before InitializeComponent so the XAML bindings find the view model as soon as
            // they are created.
            BindingContext = _viewModel;

            InitializeComponent();

            VersionLabel.Text = AppInfo.VersionString;

            ServerLabel.Text = ApplicationSettings.CloudApiUri.Host;

            UsernameLabel.Text = App.ApplicationService.EmailAddress;

            ResetPasswordLabel.TapCommand = new Command(() =>
            {
                Navigation.PushAsync(new ResetPasswordPage(false));
            });
            TermsOfServiceLabel.TapCommand = new Command(() =>
            {
                Navigation.PushAsync(new TermsOfServicePage(true));
            });
            DeleteMyAccountLabel.TapCommand = new Command(() =>
            {
                Navigation.PushAsync(new DeleteMyAccountPage());
            });

            IncludeDeleteToolbarItem = false;
            Status = SaveDeletePageStatus.Ready;

            // Subscribed last, so setting up labels and Status above does not reach OnChanged.
            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning from a pushed page reloads the values.
            await _viewModel.Load();
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, false);
        }
    }
}
