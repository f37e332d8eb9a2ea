/*
 * Sets up the page for creating or editing one device schedule. The constructor builds a rules
 * evaluator and an alert handler, passes them to the view model and binds it. Unless the schedule
 * is read-only, view model changes are passed to the base page. A failed controller update raises
 * an alert only while the page is on screen.
 */
using Elnorex.Models.Api;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services;
using Elnorex.Services.Rules;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleDetailsPage : SaveDeletePage
    {
        private readonly ScheduleDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        public ScheduleDetailsPage(DeviceScheduleResponse deviceSchedule = null)
        {
            var ruleDescriptionFormatter = new RuleDescriptionFormatter(new SensorReadingFormatter(App.SensorReadingConverter), App.DateTimeFormatter);

            // Only the schedule position is filled; the timer and sensor trigger positions get
            // null.
            var rulesEvaluator = new RulesEvaluator(null, deviceSchedule, null, App.ApplicationService.SelectedController, ruleDescriptionFormatter);

            _alertHandler = new AlertHandler(this);

            _viewModel = new ScheduleDetailsViewModel(deviceSchedule, App.ApplicationService, rulesEvaluator, App.RulesUpdateService, _alertHandler, Navigation);

            Title = "Schedule Details";

            Style = Styles.ContentPageStyle;

            BindingContext = _viewModel;

            InitializeComponent();

            // A read-only schedule returns here, so the delete item, the Ready status and change
            // forwarding are never set up.
            if (_viewModel.IsReadOnly) return;

            // A null schedule is a new one, which has nothing to delete yet.
            IncludeDeleteToolbarItem = deviceSchedule != null;

            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing on appear and unsubscribing on disappear means a hidden page shows no
            // alert and never holds a second subscription.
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
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving , _viewModel.IsProcessing);
        }
    }
}
