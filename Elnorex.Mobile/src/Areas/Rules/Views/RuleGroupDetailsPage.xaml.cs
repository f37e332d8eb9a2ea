/*
 * Shows the details of one rule group. The constructor builds a details view model and a separate
 * rules menu view model, hands the group and an alert handler to the embedded rules menu, and
 * records the group as the application's selected rule group. Unless the group is read-only, the
 * menu and toolbar items follow the view model's creating state through its property-changed
 * events. While the page is visible, it listens for two messaging-center notices: one shows an
 * alert when a controller cannot be reached, and the other forces a rules refresh when the current
 * controller changes.
 */
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Forms;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Elnorex.Services;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RuleGroupDetailsPage : SaveDeletePage
	{
		private readonly AlertHandler _alertHandler;
		private readonly RuleGroupDetailsViewModel _viewModel;

		public RuleGroupDetailsPage(RuleGroupResponse ruleGroupResponse)
		{
			_alertHandler = new AlertHandler(this);
			_viewModel = new RuleGroupDetailsViewModel(
				ruleGroupResponse,
				App.ApplicationService,
				App.CloudApiClient,
				App.RulesUpdateService,
				Navigation,
				_alertHandler);

			Title = "Rule Group Details";
			Style = Styles.ContentPageStyle;
			BindingContext = _viewModel;

			NavigationPage.SetBackButtonTitle(this, "Back");

			// InitializeComponent creates the named XAML elements, so RulesMenuView can only be
			// assigned to after this call.
			InitializeComponent();

			RulesMenuView.RuleGroup = ruleGroupResponse;
			RulesMenuView.AlertHandler = _alertHandler;

			App.ApplicationService.SelectedRuleGroup = ruleGroupResponse;

			setRulesMenuViewModel();

			// Read-only groups stop here, so setVisibility is never called and view-model property
			// changes are never forwarded to OnChanged.
			if (_viewModel.IsReadOnly)
			{
				return;
			}

			setVisibility();
			_viewModel.PropertyChanged += viewModel_OnPropertyChanged;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Handlers are subscribed on each appearance and removed in OnDisappearing, so they do
			// not pile up on repeated navigation.
			MessagingCenter.Subscribe<IRulesUpdateService>(
				this,
				"ControllerUpdateFailed",
				async v =>
				{
					await _alertHandler.DisplayAlert(ErrorMessages.ControllerCouldNotBeReached);
				});
			MessagingCenter.Subscribe<ApplicationService>(this, "CurrentControllerUpdated", async v =>
			{
				// ForceRefresh is set on the RulesMenuViewModel type before the refresh runs.
				RulesMenuViewModel.ForceRefresh = true;
				await RulesMenuView.RefreshRules(false, false, false);
			});

			await RulesMenuView.RefreshRules(true, false, false);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			MessagingCenter.Unsubscribe<IRulesUpdateService>(
				this,
				"ControllerUpdateFailed");
			MessagingCenter.Unsubscribe<ApplicationService>(this, "CurrentControllerUpdated");
		}

		private void setRulesMenuViewModel()
		{
			var readingFormatter = new SensorReadingFormatter(App.SensorReadingConverter);
			var alertHandler = new AlertHandler(this);
			var viewModel = new RulesMenuViewModel(
				App.ApplicationService,
				App.RulesUpdateService,
				readingFormatter,
				new PageFactory(Navigation),
				alertHandler,
				App.DateTimeFormatter,
				false);

			viewModel.Refresh();

			RulesMenuView.ViewModel = viewModel;
		}

		private void setVisibility()
		{
			// While the group is being created, the rules menu and the duplicate and delete
			// toolbar items are hidden.
			RulesMenuView.IsVisible = !_viewModel.IsCreating;

			IncludeDuplicateToolbarItem = !_viewModel.IsCreating;
			IncludeDeleteToolbarItem = !_viewModel.IsCreating;
			Status = SaveDeletePageStatus.Ready;
		}

		private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Each property change is passed on with the current saving and processing flags.
			OnChanged(
				propertyChangedEventArgs.PropertyName,
				_viewModel.IsSaving,
				_viewModel.IsProcessing);

			// Only IsCreating changes re-evaluate visibility.
			if (propertyChangedEventArgs.PropertyName == nameof(_viewModel.IsCreating))
			{
				setVisibility();
			}
		}
	}
}
