/*
 * A Xamarin.Forms page that shows the rule groups of the selected controller, either as a
 * folder-grouped pull-to-refresh list (paid subscription) or as a single RulesMenuView (no paid
 * subscription). The private refresh method rebuilds the toolbar, the menu view model, the list
 * items and which view is visible. It runs when the page or its host page appears, on
 * pull-to-refresh, and on MessagingCenter messages about controller or rule-group changes. The
 * controller-change subscriptions are made in the constructor and removed on back or in the
 * finalizer. The alert subscriptions are added in OnAppearing and removed in OnDisappearing.
 */
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.JSBridge;
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class RulesMenuPage
    {
        /// <summary>
        /// Label for rule groups with no folder or an unresolved folder; UpdateRuleGroups also uses
        /// it to decide whether to show folder headers.
        /// </summary>
        private const string DefaultFolderName = "Default Folder";

        private readonly ListViewHeightConverter _listViewHeightConverter = new ListViewHeightConverter();
        /// <summary>
        /// Passed to every RulesMenuViewModel built by setRulesMenuViewModel.
        /// </summary>
        private readonly bool _alertsOnly;
        private readonly AlertHandler _alertHandler;
        private readonly RuleGroupsViewModel _viewModel;
        private readonly Page _page;

        /// <summary>
        /// Read on every access, so each refresh uses the currently selected controller.
        /// </summary>
        private static bool IsReadOnly => App.ApplicationService.SelectedControllerIsReadOnly;

        private static bool HasPaidSubscription => App.ApplicationService.SelectedControllerHasPaidSubscription;

        public RulesMenuPage(Page page, bool alertsOnly = false)
        {
            _page = page;
            _alertsOnly = alertsOnly;
            _alertHandler = new AlertHandler(page);
            _viewModel = new RuleGroupsViewModel(App.ApplicationService, App.RulesUpdateService, Navigation, _alertHandler, App.CloudApiClient);
            Style = Styles.ContentPageStyle;
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
            RulesMenuView.AlertHandler = _alertHandler;
            // The host page's Appearing event triggers a rebuild only while IsAppearing holds.
            page.Appearing += (sender, args) => { if (IsAppearing) refresh(); };
            // These registrations stay until UnSubscribe runs, on back press or in the finalizer.
            Subscribe(this);
        }

        ~RulesMenuPage()
        {
            UnSubscribe(this);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // With no controllers at all, only the placeholder layout is shown, and the method
            // returns before refresh and before the alert subscriptions below.
            if (!App.ApplicationService.Controllers.Any())
            {
                NoControllersConfiguredStackLayout.IsVisible = true;
                NoControllerSelectedStackLayout.IsVisible = false;
                RulesMenuView.IsVisible = false;
                RuleGroupsRefreshView.IsVisible = false;
                return;
            }

            if (App.ApplicationService.SelectedController == null)
            {
                NoControllerSelectedStackLayout.IsVisible = true;
                NoControllersConfiguredStackLayout.IsVisible = false;
                RulesMenuView.IsVisible = false;
                RuleGroupsRefreshView.IsVisible = false;
                return;
            }
            
            // refresh sets the visibility of RulesMenuView and RuleGroupsRefreshView itself, so
            // only the two placeholders are hidden here.
            refresh();
            NoControllersConfiguredStackLayout.IsVisible = false;
            NoControllerSelectedStackLayout.IsVisible = false;
            // These subscriptions live only while the page is shown; OnDisappearing removes both.
            MessagingCenter.Subscribe<RulesMenuView>(this, "AddModuleToManageRules",
                async (v) => await _alertHandler.DisplayAlert(ErrorMessages.AddModuleToManageRules));
            MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed",
                async (v) => await _alertHandler.DisplayAlert(Elnorex.Mobile.Resources.ErrorMessages.ControllerCouldNotBeReached));

        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<RulesMenuView>(this, "AddModuleToManageRules");
            MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
        }
        
        public override void OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            UnSubscribe(this);
        }

        /// <summary>
        /// The add (plus) button is offered only for a writable controller with a paid
        /// subscription.
        /// </summary>
        private void addRuleGroupDetailsToolbarItem()
        {
            if (IsReadOnly || !HasPaidSubscription)
                return;

            ToolbarItems.Add(new ToolbarItem
            {
                IconImageSource = "plus.png",
                Command = new Command(o => { Navigation.PushAsync(new RuleGroupDetailsPage(null)); })
            });
        }
        
        /// <summary>
        /// This condition is the exact opposite of the one above, so each refresh adds exactly one
        /// of the two toolbar items.
        /// </summary>
        private void addSettingsToolbarItem()
        {
            if (!IsReadOnly && HasPaidSubscription)
                return;
            
            ToolbarItems.Add(new ToolbarItem
            {
                IconImageSource = "settings.png",
                Command = new Command(o => { Navigation.PushAsync(new SettingsMenuPage()); })
            });
        }

        private void refresh()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate toolbar items.
            ToolbarItems.Clear();
            addRuleGroupDetailsToolbarItem();
            addSettingsToolbarItem();
            // setRulesMenuViewModel is async void, so refresh does not wait for its crop-steering
            // load. It also reads RulesMenuView.IsVisible before the lines below update it, so it
            // sees the visibility left by the previous pass.
            setRulesMenuViewModel();
            _viewModel.Initialize();
            
            // Runs after Initialize so that RuleGroups reflects the current controller.
            UpdateRuleGroups(_viewModel.RuleGroups);
            // Exactly one of the two views is visible: the grouped list with a paid subscription,
            // the menu view without one.
            RulesMenuView.IsVisible = !HasPaidSubscription;
            RuleGroupsRefreshView.IsVisible = HasPaidSubscription;
        }

        /// <summary>
        /// The ItemsSource is either the original collection, or a flat mixed list where each
        /// folder-name string is followed by that folder's rule group view models. A null
        /// collection or no selected controller empties the list.
        /// </summary>
        private void UpdateRuleGroups(ICollection<RuleGroupViewModel> ruleGroups)
        {
            var container = App.ApplicationService.SelectedController;
            if (ruleGroups is null || container is null)
            {
                RuleGroupsListView.ItemsSource = null;
                return;
            };

            // Grouping by Id and taking the first entry keeps duplicate folder ids from making
            // ToDictionary throw. A null folder collection gives a null lookup, which
            // GetFolderGroupName treats as "no names".
            var folderIdLookup = container.RuleGroupFolders
                ?.GroupBy(rgf => rgf.Id)
                ?.ToDictionary(rgf => rgf.Key, rgf => rgf.FirstOrDefault());

            // View models without a RuleGroup are dropped. The null-folder group sorts first (key
            // 0 before 1), then the others by name. Example: r1 with no folder, r2 in folder "B",
            // r3 in folder "A" gives "Default Folder", r1, "A", r3, "B", r2.
            var itemGroups = ruleGroups.Where(rg => rg.RuleGroup != null)
                .GroupBy(rg => rg.RuleGroup.RuleGroupFolderId).OrderBy(rg => rg.Key.HasValue ? 1 : 0)
                .ThenBy(rg => GetFolderGroupName(rg.Key, folderIdLookup)).Select(rg => new {rg.Key, Items = rg})
                .ToList();

            // If everything falls into one group named the default (no folder, an unknown id or an
            // empty name), the unfiltered collection is shown without headers.
            if (itemGroups.Count == 1 && GetFolderGroupName(itemGroups[0].Key, folderIdLookup) == DefaultFolderName)
            {
                RuleGroupsListView.ItemsSource = ruleGroups;
                return;
            }
            
            var items = new List<object>();
            foreach (var group in itemGroups)
            {
                var name = GetFolderGroupName(group.Key, folderIdLookup);
                items.Add(name);
                items.AddRange(group.Items);
            }
            RuleGroupsListView.ItemsSource = items;
        }

        /// <summary>
        /// Falls back to the default name when the id is null, the lookup is null, the id is
        /// absent, the entry is null or its name is empty. A folder actually named "Default Folder"
        /// therefore looks the same as having no folder.
        /// </summary>
        private static string GetFolderGroupName(Guid? id,
            Dictionary<Guid, RuleGroupFolderResponse> lookup)
        {
            string name = null;
            if (id.HasValue && lookup != null && lookup.ContainsKey(id.Value))
            {
                name = lookup[id.Value]?.Name;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = DefaultFolderName;
            }

            return name;
        }

        /// <summary>
        /// Pull-to-refresh fetches the container again by Guid, replaces the selected controller
        /// and rebuilds the page. Any failure is shown as an alert, including a missing selected
        /// controller, because the Guid is read inside the try.
        /// </summary>
        private async void ruleGroupsListView_OnRefreshing(object sender, EventArgs e)
        {
            try
            {
                App.ApplicationService.SelectedController =
                    await App.CloudApiClient.GetContainer(App.ApplicationService.SelectedController.Guid);
                refresh();
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception.Message);
            }

            // Placed after the try/catch so the spinner stops on both success and failure.
            RuleGroupsRefreshView.IsRefreshing = false;
        }

        /// <summary>
        /// Used for the non-paid view only. It makes the container's first rule group (null if
        /// there are none) the selection for both the view and the application service. It then
        /// builds a fresh view model and loads crop steering programs for that group.
        /// </summary>
        private async void setRulesMenuViewModel()
        {
            if (!RulesMenuView.IsVisible)
                return;
            
            var container = App.ApplicationService.SelectedController;
            if (container is null)
                return;

            RulesMenuView.RuleGroup = App.ApplicationService.SelectedRuleGroup = container.RuleGroups.FirstOrDefault();

            var sensorReadingFormatter = new SensorReadingFormatter(App.SensorReadingConverter);
            var alertHandler = new AlertHandler(_page);
            var viewModel = new RulesMenuViewModel(App.ApplicationService,
                App.RulesUpdateService,
                sensorReadingFormatter,
                new PageFactory(Navigation),
                alertHandler, App.DateTimeFormatter, _alertsOnly);
            
            viewModel.Refresh();
            RulesMenuView.ViewModel = viewModel;
            if (RulesMenuView.IsVisible && RulesMenuView?.RuleGroup != null)
            {
                await viewModel.RefreshCropSteeringPrograms(RulesMenuView.RuleGroup.Id);
            }
        }

        /// <summary>
        /// The indicator and the main layout are shown alternately, never together.
        /// </summary>
        private void ShowActivityIndicator(bool show)
        {
            ActivityIndicator.IsVisible = show;
            MainLayout.IsVisible = !show;
        }
        
        /// <summary>
        /// On CurrentContainerChanging the page empties the list and toolbar and shows the
        /// indicator. changedController later rebuilds the page and hides the indicator.
        /// </summary>
        private void changingController()
        {
            UpdateRuleGroups(null);
            ToolbarItems.Clear();
            ShowActivityIndicator(true);
        }

        private void changedController()
        {
            refresh();
            ShowActivityIndicator(false);
        }

        /// <summary>
        /// Each handler is queued on the main thread through Device.BeginInvokeOnMainThread because
        /// the handlers change views. The same change messages are accepted from three sender
        /// types.
        /// </summary>
        private static void Subscribe(RulesMenuPage page)
        {
            MessagingCenter.Subscribe<ControllersViewModel>(page, "CurrentContainerChanged",
                sender => { Device.BeginInvokeOnMainThread(page.changedController); });
            MessagingCenter.Subscribe<OrgDashboardViewModel>(page, "CurrentContainerChanged",
                sender => { Device.BeginInvokeOnMainThread(page.changedController); });
            MessagingCenter.Subscribe<JavascriptApi>(page, "CurrentContainerChanged",
                sender => { Device.BeginInvokeOnMainThread(page.changedController); });
            MessagingCenter.Subscribe<IModulesService>(page, "CurrentControllerChanged",
                sender => { Device.BeginInvokeOnMainThread(page.refresh); });
            MessagingCenter.Subscribe<RegisterControllerViewModel>(page, "CurrentControllerChanged",
                sender => { Device.BeginInvokeOnMainThread(page.refresh); });
            MessagingCenter.Subscribe<RuleGroupDetailsViewModel>(page, "RuleGroupsUpdated",
                sender => { Device.BeginInvokeOnMainThread(page.refresh); });
            MessagingCenter.Subscribe<ApplicationService>(page, "CurrentControllerUpdated",
                sender => { Device.BeginInvokeOnMainThread(page.refresh); });
            MessagingCenter.Subscribe<ControllersViewModel>(page, "CurrentContainerChanging",
                sender => { Device.BeginInvokeOnMainThread(page.changingController); });
            MessagingCenter.Subscribe<OrgDashboardViewModel>(page, "CurrentContainerChanging",
                sender => { Device.BeginInvokeOnMainThread(page.changingController); });
            MessagingCenter.Subscribe<JavascriptApi>(page, "CurrentContainerChanging",
                sender => { Device.BeginInvokeOnMainThread(page.changingController); });
        }

        /// <summary>
        /// Removes each of the ten registrations made in Subscribe, using the same sender type and
        /// message name.
        /// </summary>
        private static void UnSubscribe(RulesMenuPage page)
        {
            MessagingCenter.Unsubscribe<ControllersViewModel>(page, "CurrentContainerChanged");
            MessagingCenter.Unsubscribe<OrgDashboardViewModel>(page, "CurrentContainerChanged");
            MessagingCenter.Unsubscribe<JavascriptApi>(page, "CurrentContainerChanged");
            MessagingCenter.Unsubscribe<ControllersViewModel>(page, "CurrentContainerChanging");
            MessagingCenter.Unsubscribe<OrgDashboardViewModel>(page, "CurrentContainerChanging");
            MessagingCenter.Unsubscribe<JavascriptApi>(page, "CurrentContainerChanging");
            MessagingCenter.Unsubscribe<IModulesService>(page, "CurrentControllerChanged");
            MessagingCenter.Unsubscribe<RegisterControllerViewModel>(page, "CurrentControllerChanged");
            MessagingCenter.Unsubscribe<RuleGroupDetailsViewModel>(page, "RuleGroupsUpdated");
            MessagingCenter.Unsubscribe<ApplicationService>(page, "CurrentControllerUpdated");
        }
    }
}
