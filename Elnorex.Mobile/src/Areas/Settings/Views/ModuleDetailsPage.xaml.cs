/*
 * Builds a page showing one module's details. It wires a view model to app-wide services, a page
 * factory over this page's navigation, and an alert handler. The constructor sets the title, style
 * and binding. Editable modules also get the Ready status and forward view model property changes
 * to OnChanged. While the page is visible, it listens for controller update failure messages and
 * shows an alert. Each time it appears, it refreshes sensors and devices.
 */
using System.ComponentModel;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Utils.Styles;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    public partial class ModuleDetailsPage : SaveDeletePage
    {
        #region Private Variables

        private readonly ModuleDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        #endregion

        #region Public Constructors

        public ModuleDetailsPage(ModuleResponse module)
        {
	        _alertHandler = new AlertHandler(this);
            _viewModel = new ModuleDetailsViewModel(module, App.ModulesService, App.RulesUpdateService, App.ApplicationService, App.CloudApiClient, new PageFactory(Navigation), _alertHandler);
            Title = App.ApplicationService?.SelectedController?.IsRoom == true ? "Equipment Details" : "Module Details";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            NavigationPage.SetBackButtonTitle(this, "Cancel");
            InitializeComponent();

            // Read-only modules return before the status is set and before the handler is
            // attached, so their changes never reach OnChanged.
            if (_viewModel.IsReadOnly)
            {
                return;
            }

            Status = SaveDeletePageStatus.Ready;
            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        #endregion

        #region Protected Methods

	    protected override void OnAppearing()
	    {
		    base.OnAppearing();
		    // The subscription exists only between appearing and disappearing, so failures are
		    // alerted only while this page is shown.
		    MessagingCenter.Subscribe<Areas.Settings.Services.IModulesService>(this, "ControllerUpdateFailed", async s => await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed));
			_viewModel.RefreshSensors();
			_viewModel.RefreshDevices();
	    }

	    protected override void OnDisappearing()
	    {
		    base.OnDisappearing();
		    MessagingCenter.Unsubscribe<Areas.Settings.Services.IModulesService>(this, "ControllerUpdateFailed");
	    }

	    #endregion

        #region Private Methods

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Passes the changed property name with the current saving and processing flags so the
            // base page can update its state.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }

        #endregion
    }
}
