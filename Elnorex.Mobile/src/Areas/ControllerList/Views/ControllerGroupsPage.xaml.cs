/*
 * Lists the shared controllers grouped by group name and keeps each group's and controller's
 * selection mark in step with the app-wide selected controller and group. The constructor builds
 * one grouping per distinct group, expands the selected group and marks its selected controller.
 * It rebuilds the groupings in place whenever the shared controller collection changes. Selection
 * marks are recomputed from ApplicationService state when a list item is picked, when the view
 * model raises SelectedControllerGroup, and when any subscribed messaging-center notification
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Elnorex.Mobile.Areas.ControllerList.Models;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Models.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ControllerGroupsPage : ContentPage
	{
		private readonly ControllersViewModel _controllersViewModel;
		private readonly ObservableCollection<ControllerGrouping> _controllerGroupings;

		public ControllerGroupsPage()
		{
			_controllersViewModel = new ControllersViewModel(
				App.ApplicationService,
				App.CloudApiClient,
				null,
				null
			);
			// This is subscribed before _controllerGroupings is assigned, which is why the handler
			// checks that field for null.
			_controllersViewModel.PropertyChanged += controllersViewModel_OnPropertyChanged;

			Title = "Select Controller";
			IconImageSource = (FileImageSource)FileImageSource.FromFile("menu.png");
			BindingContext = _controllersViewModel;

			InitializeComponent();

			var controllers = App.ApplicationService.Controllers;
			// The groupings are cleared and refilled rather than replaced, so the ListView keeps
			// its ItemsSource instance. Groupings rebuilt here are not expanded again.
			controllers.CollectionChanged += (sender, args) =>
			{
				_controllerGroupings.Clear();
				foreach (var grouping in getControllerGroupings(controllers))
				{
					_controllerGroupings.Add(grouping);
				}
				refreshSelectedController();
			};

			var selectedController = getSelectedController(controllers);
			// With no stored group, the selected controller's group name is used. If that is also
			// null, the first grouping is chosen later.
			var selectedGroup = string.IsNullOrEmpty(App.ApplicationService.SelectedControllerGroup)
				? selectedController?.GroupName // for backwards compan with sites that don't have controller groups
				: App.ApplicationService.SelectedControllerGroup;

			_controllerGroupings = getInitialControllerGroupings(controllers, selectedGroup, selectedController);
			// Guid.Empty stands for "no controller selected", which is the only case in which a
			// group itself can be marked.
			refreshControllerGroupingSelections(App.ApplicationService.SelectedControllerId ?? Guid.Empty);
			ControllerGroupsListView.ItemsSource = _controllerGroupings;

			ControllerGroupsListView.SetBinding(ListView.SelectedItemProperty, "SelectedControllerViewModel");
			ControllerGroupsListView.ItemSelected += controllerListView_OnItemSelected;

			// Each refresh runs on the main thread, because it sets IsSelected on bound items.
			MessagingCenter.Subscribe<ControllersViewModel>(this, "CurrentContainerChanged", sender => Device.BeginInvokeOnMainThread(refreshSelectedController));
			MessagingCenter.Subscribe<AccountSetup.ViewModels.RegisterControllerViewModel>(this, "CurrentControllerChanged", sender => Device.BeginInvokeOnMainThread(refreshSelectedController));
			MessagingCenter.Subscribe<Settings.Services.IModulesService>(this, "CurrentControllerChanged", sender => Device.BeginInvokeOnMainThread(refreshSelectedController));
			MessagingCenter.Subscribe<OrgDashboardViewModel>(this, "CurrentContainerChanged", sender => Device.BeginInvokeOnMainThread(refreshSelectedController));
			MessagingCenter.Subscribe<Mobile.Views.JSBridge.JavascriptApi>(this, "CurrentContainerChanged", sender => Device.BeginInvokeOnMainThread(refreshSelectedController));
		}

		private static ControllerResponse getSelectedController(IEnumerable<ControllerResponse> controllers)
		{
			// SelectedControllerId is nullable, so a null id matches no controller and the result
			// is null.
			return controllers.FirstOrDefault(c => c.Id == App.ApplicationService.SelectedControllerId);
		}

		// ReSharper disable once UnusedMember.Local
		private void controllerListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (!(e.SelectedItem is ControllerViewModel controllerViewModel))
			{
				return;
			}
			// The stored group is cleared so that a picked controller is marked rather than a
			// group.
			App.ApplicationService.SelectedControllerGroup = null;
			refreshControllerGroupingSelections(controllerViewModel.Controller.Id);
		}

		// ReSharper disable once UnusedMember.Local
		private void controllersViewModel_OnPropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (_controllerGroupings == null || propertyChangedEventArgs.PropertyName != "SelectedControllerGroup")
			{
				return;
			}
			refreshSelectedController();
		}

		private ObservableCollection<ControllerGrouping> getInitialControllerGroupings(IEnumerable<ControllerResponse> controllers, string selectedGroup, ControllerResponse selectedControllerResponse)
		{
			var controllerGroupings = getControllerGroupings(controllers);

			// A null selectedGroup matches the first grouping. For example, with groups "A" and
			// "B", "A" is chosen.
			var controllerGrouping = controllerGroupings.FirstOrDefault(
				v => selectedGroup == null || v.Key.Name == selectedGroup);

			if (controllerGrouping == null)
			{
				return controllerGroupings;
			}

			if (selectedControllerResponse != null)
			{
				// The group is expanded only when a controller is selected; otherwise the
				// groupings are returned unexpanded.
				_controllersViewModel.ControllerGroupExpandedCommand.Execute(controllerGrouping);
			}

			if (selectedControllerResponse == null)
			{
				return controllerGroupings;
			}

			// The match is by reference, so a list item must wrap the very same ControllerResponse
			// instance.
			var selectedController = controllerGrouping.FirstOrDefault(g => g.Controller == selectedControllerResponse);
			if (selectedController != null)
			{
				selectedController.IsSelected = true;
			}

			return controllerGroupings;
		}

		private static ObservableCollection<ControllerGrouping> getControllerGroupings(IEnumerable<ControllerResponse> controllers)
		{
			// Null group names become "(Unassigned)", and duplicates are collapsed in order of
			// first appearance. For example, groups "North", "North" and null give two groupings:
			// "North" and "(Unassigned)". Each grouping starts with an empty controller list.
			return new ObservableCollection<ControllerGrouping>(
				controllers
					.Select(c => new ControllerGroupViewModel { Name = c.GroupName ?? "(Unassigned)", IsSelected = false })
					.GroupBy(g => g.Name)
					.Select(g => g.First())
					.Select(g => new ControllerGrouping(g, new List<ControllerViewModel>()))
			);
		}

		private void refreshControllerGroupingSelections(Guid selectedControllerId)
		{
			var selectedControllerGroup = App.ApplicationService.SelectedControllerGroup;

			foreach (var controllerGrouping in _controllerGroupings)
			{
				// If the stored group is "North" and the id is Guid.Empty, only the "North" group
				// is marked. If any controller id is given, no group is marked and only that
				// controller is marked.
				controllerGrouping.Key.IsSelected = selectedControllerId == Guid.Empty && selectedControllerGroup == controllerGrouping.Key.Name;
				foreach (var controllerViewModel in controllerGrouping)
				{
					controllerViewModel.IsSelected = selectedControllerId == controllerViewModel.Controller.Id;
				}
			}
		}

		private void refreshSelectedController()
		{
			// A null selected id is mapped to Guid.Empty, so the stored group's mark can show.
			refreshControllerGroupingSelections(App.ApplicationService.SelectedControllerId ?? Guid.Empty);
		}
	}
}
