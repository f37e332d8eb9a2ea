/*
 * Shows a rules menu whose list can be refreshed by pulling down or by calling RefreshRules. A
 * pull sets the view model's shared ForceRefresh flag and runs a full refresh. RefreshRules clears
 * the selected rule, can reload the programs for RuleGroup, and can re-fetch the selected
 * controller's container. It then refreshes the view model and reports errors through
 * AlertHandler.
 */
using System;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RulesMenuView : ContentView
	{
		public IAlertHandler AlertHandler { get; set; }

        public RuleGroupResponse RuleGroup { get; set; }

		public RulesMenuViewModel ViewModel
		{
			// Yields null when the BindingContext is not a RulesMenuViewModel.
			get => BindingContext as RulesMenuViewModel;
			set => BindingContext = value;
		}

		public RulesMenuView ()
		{
			InitializeComponent ();

			refreshView.Refreshing += RefreshView_Refreshing;
		}

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            RulesMenuViewModel.ForceRefresh = true;

            await RefreshRules(true, true, true);
        }
        
        public async Task RefreshRules(bool refreshCropSteering, bool refreshContainer, bool showBusySpinner)
        {
            try
            {
				// clearing the active rule view
				if (ViewModel != null)
				{
					ViewModel.SelectedRuleView = null;
				}

                if (showBusySpinner)
                {
                    // Detaching the handler keeps the IsRefreshing change from re-raising
                    // Refreshing and starting a second refresh.
                    refreshView.Refreshing -= RefreshView_Refreshing;
                    refreshView.IsRefreshing = true;
                    refreshView.Refreshing += RefreshView_Refreshing;
                }

                if (refreshCropSteering && RuleGroup != null && ViewModel != null)
                {
                	await ViewModel.RefreshCropSteeringPrograms(RuleGroup.Id);
				}

				if (refreshContainer)
				{
					var applicationService = App.ApplicationService;
					var container = await App.CloudApiClient.GetContainer(App.ApplicationService.SelectedController.Guid);

					// The fetched container replaces the selected controller, and ForceRefresh
					// makes the view model reload from it.
					applicationService.SelectedController = container;
					RulesMenuViewModel.ForceRefresh = true;
				}

                ViewModel?.Refresh();
            }
            catch (Exception ex)
            {
                // Without an AlertHandler, failures pass silently.
                if (AlertHandler != null)
                {
                    await AlertHandler.DisplayAlert(ex.Message);
                }
            }
            finally
            {
                // Clears the spinner even after a failure.
                refreshView.IsRefreshing = false;
            }
        }
	}
}
