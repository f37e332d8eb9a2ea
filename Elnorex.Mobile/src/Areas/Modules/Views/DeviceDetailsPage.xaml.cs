/*
 * Shows one module device's details on a save page with the delete toolbar item hidden. Unless the
 * view model is read-only, view model changes are forwarded to the page's save status. While
 * visible, the page listens for controller update failures from the rules update service and shows
 * an error alert.
 */
using System;
using System.ComponentModel;
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Modules.Views
{
    public partial class DeviceDetailsPage
    {
        private readonly DeviceDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;
        
        public DeviceDetailsPage(ModuleResponse module, DeviceResponse device)
        {
            // Kept as a field so the messaging callback can raise alerts on this page.
            _alertHandler = new AlertHandler(this);
            _viewModel = new DeviceDetailsViewModel(module, device, App.AppServices, new PageServices(this));

            Title = "Devices";

            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            
            InitializeComponent();

            IncludeDeleteToolbarItem = false;

            // Read-only details skip both the Ready status and the change handler, so the page
            // never reacts to edits.
            if (_viewModel.IsReadOnly) return;
            
            Status = SaveDeletePageStatus.Ready;
            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed", async s =>
            {
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing here keeps alerts to the visible page and stops repeated appearances
            // from stacking callbacks; the message name must match the one subscribed above.
            MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving);
        }
    }
}
