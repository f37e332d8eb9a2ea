/*
 * Drives the organization dashboard. It loads readings for every controller from the cloud API
 * using the unit, filter and grouping settings held by the application service, builds cards of
 * grouped sensor rows, and merges them into Items by position. OnAppearing loads and starts a
 * 30-second repeating timer, and OnDisappearing lets that timer end at its next tick. Tapping a
 * card loads that controller as the selected one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Elnorex.Mobile.Areas.ControllerList.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
	public class OrgDashboardViewModel : BaseViewModel
	{
		private static readonly TimeSpan BackgroundRefreshInterval = TimeSpan.FromSeconds(30);
		private bool isPullToRefreshing;
		private bool isLoading;
		/// <summary>
		/// Only the first appearance shows the pull-to-refresh spinner during the initial load.
		/// </summary>
		private bool firstTime = true;
		private string failureMessage;
		private bool hasAppeared;
		/// <summary>
		/// Incremented on each appearance; a timer whose captured value no longer matches stops, so
		/// only the newest timer keeps refreshing.
		/// </summary>
		private int timerGeneration;
		private IApplicationService applicationService;
		private ICloudApiClient cloudApiClient;

		public OrgDashboardViewModel(
			IApplicationService applicationService,
			ICloudApiClient cloudApiClient)
		{
			this.applicationService = applicationService;
			this.cloudApiClient = cloudApiClient;
			RefreshCommand = new Command(Refresh);
			SettingsCommand = new Command(ShowSettings);
			Items = new ObservableCollection<OrgDashboardItemViewModel>();
			NavigateToControllerCommand = new Command<OrgDashboardItemViewModel>(NavigateToController);
		}

		public ICommand RefreshCommand { get; private set; }
		public ICommand NavigateToControllerCommand { get; private set; }
		public ICommand SettingsCommand { get; private set; }
		public ObservableCollection<OrgDashboardItemViewModel> Items { get; private set; }

		public bool IsPullToRefreshing
		{
			get { return isPullToRefreshing; }
			set
			{
				if (isPullToRefreshing != value)
				{
					isPullToRefreshing = value;

					OnPropertyChanged(nameof(IsPullToRefreshing));
				}
			}
		}

		public string FailureMessage
		{
			get { return failureMessage; }
			set
			{
				if (failureMessage != value)
				{
					failureMessage = value;

					OnPropertyChanged(nameof(FailureMessage));
					OnPropertyChanged(nameof(ShowFailureMessage));
					OnPropertyChanged(nameof(ShowDashboard));
				}
			}
		}

		public bool ShowFailureMessage => !string.IsNullOrWhiteSpace(FailureMessage);
		public bool ShowDashboard => !ShowFailureMessage;

		public void OnAppearing()
		{
			hasAppeared = true;

			if (firstTime)
			{
				IsPullToRefreshing = true;
				firstTime = false;
			}

			Refresh();

			// Device.StartTimer repeats while the callback returns true. For example, after two
			// appearances the first timer sees 1 != 2 and returns false without refreshing.
			var generation = ++timerGeneration;
			Device.StartTimer(BackgroundRefreshInterval, () => generation == timerGeneration && Tick());
		}

		public void OnDisappearing()
		{
			hasAppeared = false;
		}

		private bool Tick()
		{
			Refresh();

			// Refreshes once more even after the page has gone, then ends the timer by returning
			// false.
			return hasAppeared;
		}

		async void Refresh()
		{
			if (isLoading)
			{
				return;
			}

			isLoading = true;

			// Cards are built in a separate collection, so Items changes only in the merge below.
			var dashboardItems = new ObservableCollection<OrgDashboardItemViewModel>();

			try
			{
				FailureMessage = null;

				bool groupByType = applicationService.OrgDashboardGroupBy == OrgDashboardGroupBy.SensorType;
				var sensorFilter = applicationService.OrgDashboardFilter;

				var controllerReadings = await cloudApiClient.GetOrgDashboardReadings(
					applicationService.TemperatureUnitOfMeasure,
					applicationService.TdsUnitOfMeasure,
					applicationService.LightLevelUnitOfMeasure,
					applicationService.VpdUnitOfMeasure,
					sensorFilter,
					groupByType);

				var selectedOrgId = applicationService.SelectedOrganizationId;
				var orgControllerIds = applicationService.Controllers?.Select(c => c.Id).ToDictionary(c => c, c => c);

				foreach (var controller in controllerReadings.OrderBy(r => r.ControllerName))
				{
					// With an organization selected, only controllers known to the application
					// service are shown, and none are shown if that list is null.
					if (selectedOrgId != null && (orgControllerIds == null || !orgControllerIds.ContainsKey(controller.ControllerId)))
					{
						continue;
					}

					// Readings without a value are dropped, and a controller left with no readings
					// gets no card.
					var readings = controller.OrgDashboardReadings.Where(r => r.Value != null).ToList();
					if (readings.Count <= 0)
						continue;

					var new_controllerViewModel = new OrgDashboardItemViewModel(controller.ControllerId)
					{
						Title = controller.ControllerName
					};

					// Grouping by sensor type keys groups on module name; otherwise groups are
					// keyed on module id, so modules that share a name stay apart in that mode.
					var groupedReadings = readings.GroupBy(r => groupByType ? r.ModuleName : r.ModuleId.ToString());

					var groups = groupedReadings.Select(groupReadings =>
					{
						var orgGroupViewModel = new OrgDashboardGroupViewModel { GroupName = groupReadings.FirstOrDefault()?.ModuleName };

						foreach (var reading in groupReadings.OrderBy(r => r.SortId))
						{
							var name = reading.ShortSensorName;
							var unit = reading.Suffix ?? "";
							var value = reading.FormattedValue;

							// Strips a trailing unit that is already in the formatted value, e.g.
							// "72.5 °F" with suffix "°F" becomes "72.5", so the unit is shown
							// once.
							if (!string.IsNullOrWhiteSpace(unit) && value.EndsWith(unit))
							{
								value = value.Substring(0, value.Length - unit.Length).TrimEnd();
							}

							orgGroupViewModel.Sensors.Add(new OrgDashboardSensorViewModel
							{
								Name = name,
								SensorValue = value,
								SensorUnits = unit
							});
						}

						return orgGroupViewModel;
					}).OrderBy(g => g.GroupName).ToArray();

					foreach (var orgGroupViewModel in groups)
					{
						new_controllerViewModel.Groups.Add(orgGroupViewModel);
					}

					dashboardItems.Add(new_controllerViewModel);
				}
			}
			catch (Exception)
			{
				// Any failure shows the message and leaves no cards, so the merge below empties
				// Items.
				FailureMessage = ErrorMessages.OrgDashboardFailedToLoad;
				dashboardItems.Clear();
			}
			finally
			{
				IsPullToRefreshing = false;
				isLoading = false;

				// Update the Items collection to match dashboardItems without recreating everything
				for (var i = 0; i < dashboardItems.Count; i++)
				{
					// Merges by position. With 5 existing items and 3 new cards, the first 3 are
					// updated in place and the last 2 removed; with 2 existing and 4 new, 2 are
					// updated and 2 added.
					var newItem = dashboardItems[i];
					var existingItem = i < Items.Count ? Items[i] : null;

					if (existingItem != null)
					{
						// Update existing item
						existingItem.CopyFrom(newItem);
					}
					else
					{
						// Add new item
						Items.Add(newItem);
					}
				}

				// Remove extra items if dashboardItems has fewer items
				while (dashboardItems.Count < Items.Count)
				{
					Items.RemoveAt(Items.Count - 1);
				}
			}
		}

		private async void NavigateToController(OrgDashboardItemViewModel item)
		{
			var controllerId = item.ControllerId;

			try
			{
				if (!(Application.Current.MainPage is FlyoutPage flyout))
				{
					return;
				}

				// Closes the menu and pops the dashboard off the detail stack before switching
				// controllers.
				flyout.IsPresented = false;
				await flyout.Detail.Navigation.PopAsync();

				// These flags and the Changing message mark the switch as in progress while the
				// container loads; afterwards they are cleared and Changed is sent.
				applicationService.IsSelectedControllerChanging = true;
				applicationService.TempLoadingControllerId = controllerId;
				applicationService.SendMessage(this, "CurrentContainerChanging");
				applicationService.SelectedController = await cloudApiClient.GetContainer(controllerId, true);
				applicationService.IsSelectedControllerChanging = false;
				applicationService.TempLoadingControllerId = null;
				applicationService.SendMessage(this, "CurrentContainerChanged");
			}
			catch (Exception)
			{
				// On failure the same flags are cleared and Changed is still sent, so nothing
				// stays in the changing state.
				applicationService.IsSelectedControllerChanging = false;
				applicationService.TempLoadingControllerId = null;
				applicationService.SendMessage(this, "CurrentContainerChanged");
			}
		}

		private async void ShowSettings()
		{
			if (!(Application.Current.MainPage is FlyoutPage flyoutPage))
			{
				return;
			}

			// Opens settings on the flyout's detail stack; nothing happens if the main page is not
			// a flyout page.
			var settingsPage = new Views.OrgDashboardSettingsPage();
			await flyoutPage.Detail.Navigation.PushAsync(settingsPage);
		}
	}
}
