/*
 * Shows the modules of the selected controller, titled "Equipment" when that controller is a room,
 * through one view model that is built and loaded before the XAML is initialized and then handed
 * to the embedded ModulesView. Each appearance clears the selection and makes exactly one of three
 * panels visible, depending on whether any controllers exist and whether one is selected. The add
 * toolbar item opens registration with the same view model instance, so both pages work on shared
 * state.
 */
namespace Elnorex.Mobile.Areas.Settings.Views
{
    using System;
    using System.Linq;

    using Elnorex.Mobile.Areas.Settings.Services;
    using Elnorex.Mobile.Areas.Settings.ViewModels;
    using Elnorex.Mobile.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ModulesPage : ContentPage
    {
        #region Fields
        private readonly ModulesViewModel _modulesViewModel;
        #endregion

        #region Constructors

        public ModulesPage()
        {
            // The alert handler and page factory are bound to this page and its Navigation, so
            // alerts and navigation started by the view model act on this page.
            _modulesViewModel = new ModulesViewModel(
                null,
                App.ModulesService,
                App.ApplicationService,
                new AlertHandler(this),
                new PageFactory(Navigation),
                App.HapticFeedbackService);

            _modulesViewModel.RefreshModules();

            // Comparing with true makes a null service or controller count as false, so the title
            // falls back to "Modules".
            Title = App.ApplicationService?.SelectedController?.IsRoom == true ? "Equipment" : "Modules";

            Style = Styles.ContentPageStyle;

            InitializeComponent();

            this.ModulesView.ViewModel = _modulesViewModel;
        }

        #endregion

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A row selected before navigating away is cleared when the page shows again.
            _modulesViewModel.ClearSelection();

            // No controllers is checked first, so with an empty list the "none configured" panel
            // is shown even though no controller is selected either.
            if (!App.ApplicationService.Controllers.Any())
            {
                NoControllersConfiguredStackLayout.IsVisible = true;
                NoControllerSelectedStackLayout.IsVisible = false;
                ModulesView.IsVisible = false;
            }
            else if (App.ApplicationService.SelectedController == null)
            {
                NoControllersConfiguredStackLayout.IsVisible = false;
                NoControllerSelectedStackLayout.IsVisible = true;
                ModulesView.IsVisible = false;
            }
            else
            {
                NoControllersConfiguredStackLayout.IsVisible = false;
                NoControllerSelectedStackLayout.IsVisible = false;
                ModulesView.IsVisible = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Removes this page's "CurrentControllerChanged" subscriptions for both sender types
            // when it leaves the screen.
            MessagingCenter.Unsubscribe<IModulesService>(this, "CurrentControllerChanged");
            MessagingCenter.Unsubscribe<Elnorex.Mobile.Areas.AccountSetup.ViewModels.RegisterControllerViewModel>(this, "CurrentControllerChanged");
        }
        #endregion

        #region Event Handlers

        private void addModuleToolbarItem_OnClicked(object sender, EventArgs e)
        {
            // The registration page gets this page's view model rather than a new one.
            Navigation.PushAsync(new RegisterModulesPage(_modulesViewModel, App.HapticFeedbackService));
        }
        #endregion
    }
}
