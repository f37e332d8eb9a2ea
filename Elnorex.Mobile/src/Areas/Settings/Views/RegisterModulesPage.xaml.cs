/*
 * Screen for registering new modules, backed by a RegisterModulesViewModel built from the given
 * ModulesViewModel, the app and modules services, a page factory, an alert handler and the haptic
 * service. The view model starts each time the page appears. After every tap in the new-modules
 * list, the register label is enabled with the view model's command and normal text colour if any
 * item is selected, or disabled and greyed if none is.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using System.Linq;
using Elnorex.Mobile.Services;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    public partial class RegisterModulesPage : ContentPage
    {
        private readonly RegisterModulesViewModel _viewModel;

        public RegisterModulesPage(ModulesViewModel modulesViewModel, IHapticFeedbackService hapticFeedbackService)
        {
            _viewModel = new RegisterModulesViewModel(
                null,
                modulesViewModel,
                App.ApplicationService, 
                App.ModulesService,
                new PageFactory(Navigation),
                new AlertHandler(this),
                hapticFeedbackService);

            // Shows "Register Equipment" when the selected controller is a room; a missing service
            // or controller falls back to "Register Modules".
            Title = App.ApplicationService?.SelectedController?.IsRoom ?? false ? "Register Equipment" : "Register Modules";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Start runs on every appearance, including when coming back from a pushed page.
            await _viewModel.Start();
        }

        void newModulesListView_OnItemTapped(System.Object sender, ItemTappedEventArgs e)
        {
			// Checked after each tap, so deselecting the last item disables the action again.
			if (_viewModel.RegisterModuleViews.Any(v => v.IsSelected))
			{
                RegisterSelectedModulesLabel.TapCommand = _viewModel.RegisterModulesCommand;
                RegisterSelectedModulesLabel.TitleTextColor = Styles.TextColor;
            }
			else
			{
                RegisterSelectedModulesLabel.TapCommand = null;
                RegisterSelectedModulesLabel.TitleTextColor = Styles.DarkGray;
            }
        }
    }
}
