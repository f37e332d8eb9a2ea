/*
 * Sets up the page for creating or editing one device timer, like the schedule page. The
 * constructor places the timer in the evaluator's first position, builds the view model with the
 * rules update service and binds it. Unless the timer is read-only, the delete item and Ready
 * status are set and view model changes are passed to the base page. A controller-update failure
 * message triggers an alert only while the page is on screen.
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
    public partial class TimerDetailsPage : SaveDeletePage
    {
        private readonly TimerDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        public TimerDetailsPage(DeviceTimerResponse deviceTimer = null)
        {
            var ruleDescriptionFormatter = new RuleDescriptionFormatter(new SensorReadingFormatter(App.SensorReadingConverter), App.DateTimeFormatter);

            // The timer fills the first position; the schedule and sensor trigger positions are
            // null.
            var rulesEvaluator = new RulesEvaluator(deviceTimer, null, null, App.ApplicationService.SelectedController, ruleDescriptionFormatter);

            _alertHandler = new AlertHandler(this);

            _viewModel = new TimerDetailsViewModel(deviceTimer, App.ApplicationService, rulesEvaluator, App.RulesUpdateService, _alertHandler, Navigation);

            Title = "Timer Details";

            Style = Styles.ContentPageStyle;

            BindingContext = _viewModel;

            InitializeComponent();

            // When the timer is read-only, none of the save/delete setup below happens.
            if (_viewModel.IsReadOnly) return;

            // A new timer (null) gets no delete item.
            IncludeDeleteToolbarItem = deviceTimer != null;

            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unsubscribe in OnDisappearing, so only a visible page reacts and no
            // duplicate subscription builds up.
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
            // Passes on the name of the changed property along with the saving and processing
            // state.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving , _viewModel.IsProcessing);
        }
    }
}
