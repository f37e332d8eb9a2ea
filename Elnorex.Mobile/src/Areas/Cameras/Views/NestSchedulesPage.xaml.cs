/*
 * Lists the schedules of one camera through a view model built here, and reloads them whenever the
 * page appears.
 */
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Services.NestApi.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    public partial class NestSchedulesPage : ContentPage
    {
        private readonly NestSchedulesViewModel _viewModel;

        public NestSchedulesPage(NestCamera nestCamera)
        {
            _viewModel = new NestSchedulesViewModel(nestCamera, App.ApplicationService, App.CloudApiClient, Navigation,
                new AlertHandler(this));
            Title = "Schedules";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            
            // Sets the back button label shown on pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "Cancel");
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, so the list also reloads after returning from a pushed
            // page.
            _viewModel.RefreshSchedules();
        }
    }
}
