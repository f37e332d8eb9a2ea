/*
 * Builds the motor control editing page around a view model made from the given module, binds that
 * view model to the page, and passes each view model property change to the base page's OnChanged.
 */
using System.ComponentModel;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MotorControlDetailsPage : SaveDeletePage {
		private readonly MotorControlDetailsViewModel _viewModel;

		public MotorControlDetailsPage(ModuleResponse module) {
			_viewModel = new MotorControlDetailsViewModel(module, App.ApplicationService, App.ModulesService, Navigation, new AlertHandler(this));
			Title = "Motor Control Details";
			Style = Styles.ContentPageStyle;

			// The binding context is set before InitializeComponent, so the XAML bindings resolve
			// against the view model as the controls are built.
			BindingContext = _viewModel;

			InitializeComponent();

			// A null module means a new one, so the delete item is offered only when editing an
			// existing module.
			IncludeDeleteToolbarItem = module != null;
			Status = SaveDeletePageStatus.Ready;

			_viewModel.PropertyChanged += viewModel_OnPropertyChanged;
		}

		private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
			// IsSaving and IsProcessing are read when the event fires, so the base page gets their
			// values after the change.
			OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
		}
	}
}
