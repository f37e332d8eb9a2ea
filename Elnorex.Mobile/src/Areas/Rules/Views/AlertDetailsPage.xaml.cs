/*
 * Shows the details of a sensor alert. The constructor builds the view model from app-wide
 * services, a rule description formatter and the page's navigation, then binds it to the page.
 * Every property change raised by the view model is passed to the base page's OnChanged together
 * with the view model's saving and processing flags.
 */
using System.ComponentModel;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.Rules;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    public partial class AlertDetailsPage : SaveDeletePage
    {
        private readonly AlertDetailsViewModel _viewModel;

        public AlertDetailsPage(SensorAlertResponse sensorAlert = null)
        {
            var ruleDescriptionFormatter = new RuleDescriptionFormatter(new SensorReadingFormatter(App.SensorReadingConverter), App.DateTimeFormatter);

            _viewModel = new AlertDetailsViewModel(
                App.ApplicationService.EmailAddress,
                sensorAlert,
                App.ApplicationService,
                App.RulesUpdateService,
                ruleDescriptionFormatter,
                new AlertHandler(this),
                Navigation);

            Title = "Alert Details";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;

            InitializeComponent();

            // The delete toolbar item appears only when an alert was passed to the constructor.
            IncludeDeleteToolbarItem = sensorAlert != null;
            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Passes the changed property's name plus the current IsSaving and IsProcessing
            // values, so the base page can update its state after any change.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }
    }
}
