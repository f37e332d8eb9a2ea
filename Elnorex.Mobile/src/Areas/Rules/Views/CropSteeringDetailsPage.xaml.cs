/*
 * Shows one crop-steering program through a view model built here from app-wide services, with the
 * page as its binding context. Editable programs get save and delete handling, and view model
 * property changes are passed to the base page. While the page is visible it listens for
 * controller update failures and shows an alert.
 */
using System.ComponentModel;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.Rules;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Styles = Elnorex.Mobile.Styles;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CropSteeringDetailsPage : SaveDeletePage
    {
        private readonly CropSteeringDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        public CropSteeringDetailsPage(CropSteeringProgramResponse cropSteering)
        {
            var ruleDescriptionFormatter = new RuleDescriptionFormatter(new SensorReadingFormatter(App.SensorReadingConverter), App.DateTimeFormatter);
            // Only the selected controller and the description formatter are supplied; the first
            // three arguments are null.
            var rulesEvaluator = new RulesEvaluator(null, null, null, App.ApplicationService.SelectedController, ruleDescriptionFormatter);

            _alertHandler = new AlertHandler(this);
            _viewModel = new CropSteeringDetailsViewModel(cropSteering, App.ApplicationService, rulesEvaluator, App.RulesUpdateService, _alertHandler, Navigation);

            Title = "Crop Steering Program";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            InitializeComponent();
            
            // Read-only programs stop here, so no delete item, no Ready status and no
            // property-change forwarding are set up.
            if (_viewModel.IsReadOnly)
            {
                return;
            }

            // Delete is offered only when an existing program object was passed in.
            IncludeDeleteToolbarItem = cropSteering != null;

            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Subscribing here and unsubscribing in OnDisappearing keeps one failure subscription
            // only while the page is shown, so alerts are not repeated.
            MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed", async s =>
            {
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed);
            });
            
            // Refreshes the shot settings each time the page reappears.
            _viewModel.UpdateShotConfiguration();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Passes the changed property name plus the saving and processing flags to the base
            // page's OnChanged.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }
    }
}
