/*
 * Sets up the page for creating or editing one sensor trigger and works the same way as the
 * schedule and timer pages. Its view model is given the combined App.AppServices object rather
 * than separate application and rules update services. View model changes reach the base page's
 * OnChanged with the saving and processing flags. A failed controller update raises an alert only
 * while the page is visible.
 */
using System.ComponentModel;
using Elnorex.Models.Api;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services;
using Elnorex.Services.Rules;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorTriggerDetailsPage : SaveDeletePage
    {
        private readonly SensorTriggerDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        public SensorTriggerDetailsPage(DeviceSensorTriggerResponse deviceSensorTrigger = null)
        {
            var ruleDescriptionFormatter = new RuleDescriptionFormatter(new SensorReadingFormatter(App.SensorReadingConverter), App.DateTimeFormatter);

            // Here the sensor trigger takes the third position and the timer and schedule
            // positions get null.
            var rulesEvaluator = new RulesEvaluator(null, null, deviceSensorTrigger, App.ApplicationService.SelectedController, ruleDescriptionFormatter);

            _alertHandler = new AlertHandler(this);

            _viewModel = new SensorTriggerDetailsViewModel(deviceSensorTrigger, App.AppServices, rulesEvaluator, _alertHandler, Navigation);

            Title = "Sensor Trigger Details";

            Style = Styles.ContentPageStyle;

            BindingContext = _viewModel;

            InitializeComponent();

            // Read-only triggers return before the delete item, the Ready status and the
            // PropertyChanged forwarding are set up.
            if (_viewModel.IsReadOnly) return;

            // A null trigger is a new rule, so the delete item is left out.
            IncludeDeleteToolbarItem = deviceSensorTrigger != null;

            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The subscription lives from appear to disappear, which keeps one subscription per
            // visible period.
            MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed", async s =>
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Every property change is forwarded with the current saving and processing flags,
            // whatever its name.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }
    }
}
