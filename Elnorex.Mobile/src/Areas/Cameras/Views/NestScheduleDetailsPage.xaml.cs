/*
 * Edit page for one camera schedule, built on the shared save/delete page. It gives a view model
 * the camera, an optional existing schedule, a rule description formatter and an alert handler. It
 * then passes every view model property change to the base page with the saving and processing
 * flags. While visible, it also shows an error alert when a controller update fails.
 */
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.NestApi.Models;
using Elnorex.Services.Rules;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    public partial class NestScheduleDetailsPage : SaveDeletePage
    {
        private readonly NestScheduleDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        /// <summary>
        /// nestCameraSchedule is null when the caller passes no existing schedule.
        /// </summary>
        public NestScheduleDetailsPage(NestCamera nestCamera, NestCameraScheduleResponse nestCameraSchedule = null)
        {
            var descriptionFormatter = new RuleDescriptionFormatter(new SensorReadingFormatter(App.SensorReadingConverter),
                App.DateTimeFormatter);

            _alertHandler = new AlertHandler(this);
            _viewModel = new NestScheduleDetailsViewModel(nestCamera, nestCameraSchedule, App.ApplicationService,
                App.CloudApiClient,
                descriptionFormatter,
                Navigation, _alertHandler);
            Title = "Schedule Details";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            InitializeComponent();

            Status = SaveDeletePageStatus.Ready;
            // Hooked up after setup, so changes raised before this line are not passed on.
            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        private void viewModel_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing keeps one subscription at a
            // time and shows the alert only while this page is on screen.
            MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed",
                async s => await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
        }
    }
}
