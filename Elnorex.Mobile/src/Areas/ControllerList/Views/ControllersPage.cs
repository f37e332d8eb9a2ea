/*
 * Shows the account's controllers in a list, keeps the list's selection in step with the
 * application service's selected controller id, and reloads the list from the cloud when asked.
 * The constructor builds rows from the controllers the application service already holds, binds
 * the list's SelectedItem to the view model's SelectedControllerViewModel, and subscribes to
 * messages that either re-sync the selection or refetch the list. Refresh fetches controllers, may
 * stop for a subscription check, filters them by organization, sorts them by name, stores them
 * back on the application service and rebuilds the rows. The ItemSelected handler keeps the rows'
 * IsSelected flags in line with the list's selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.JSBridge;
using Elnorex.Models.Api;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ListView = Xamarin.Forms.ListView;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    class ControllersPage : ContentPage
    {
        public readonly ControllersListView ControllersListView;

        /// <summary>
        /// Used by Refresh for the subscription check and for error alerts; the view model gets its
        /// own AlertHandler instance.
        /// </summary>
        readonly AlertHandler _alertHandler;

        private readonly ControllersViewModel _viewModel;
        private readonly IPageFactory _pageFactory;

        public ControllersPage()
        {
            // One factory, shared by the view model and by the subscription check in Refresh.
            _pageFactory = new PageFactory(Navigation);
            BackgroundColor = Styles.GrowLinkBlack;
            On<iOS>().SetUseSafeArea(true);


            _viewModel = new ControllersViewModel(App.ApplicationService, App.CloudApiClient,
                new AlertHandler(this), _pageFactory);

            Title = "Select Controller";
            IconImageSource = (FileImageSource) ImageSource.FromFile("menu.png");
            BindingContext = _viewModel;

            _alertHandler = new AlertHandler(this);
            ControllersListView = new ControllersListView
            {
                IsPullToRefreshEnabled = true,
                RefreshCommand = new AsyncCommand(controllersListView_OnRefresh)
            };

            // Fills the rows from the controllers the application service already holds; Refresh
            // replaces them later.
            initializeControllers(App.ApplicationService.Controllers);
            
            ControllersListView.SetBinding(
                ListView.SelectedItemProperty,
                "SelectedControllerViewModel");

            ControllersListView.ItemSelected += controllersListView_OnItemSelected;

            var orgButton = new OrgDashboardButton();
            var layout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.GrowLinkBlack
            };

            // Only domain admins get the organization selector, placed above the list.
            if (App.ApplicationService.IsDomainAdmin)
            {
                var controllerSelector = new OrganizationSelector(App.ApplicationService);
                layout.Children.Add(controllerSelector);
            }

            layout.Children.Add(ControllersListView);
            layout.Children.Add(orgButton);
            Content = layout;

            // Subscriptions are keyed by sender type, so each publisher of the same message name
            // needs its own subscription. Controller and container changes only re-sync the
            // selection, while organization changes and RefreshControllers refetch from the cloud.
            MessagingCenter.Subscribe<IModulesService>(this, "CurrentControllerChanged",
                (s) =>
                {
                    updateSelectedController();
                });

            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "CurrentControllerChanged",
                (m) =>
                {
                    updateSelectedController();
                });

            MessagingCenter.Subscribe<RegisterControllerViewModel>(this, "RefreshControllers",
                (m) =>
                {
                    refreshControllers();
                });

            MessagingCenter.Subscribe<OrgDashboardViewModel>(this, "CurrentContainerChanged",
                (m) =>
                {
                    updateSelectedController();
                });
            
            MessagingCenter.Subscribe<OrganizationSelectorViewModel>(this, "SelectedOrganizationChanged",
                (m) => { refreshControllers(); });

            MessagingCenter.Subscribe<JavascriptApi>(this, "SelectedOrganizationChanged", (m) => { refreshControllers(); });
            
            MessagingCenter.Subscribe<JavascriptApi>(this, "CurrentContainerChanged", (m) => { updateSelectedController(); });

            MessagingCenter.Subscribe<JavascriptApi>(this, "CurrentControllerChanged",
                (m) =>
                {
                    updateSelectedController();
                });
        }


        /// <summary>
        /// Sets SelectedItem to the row whose controller Id matches the stored id, skipping a row
        /// already flagged selected; the list then raises ItemSelected, which updates the flags.
        /// </summary>
        private void updateSelectedController()
        {
            foreach (var item in ControllersListView.ItemsSource)
            {
                var viewModel = (ControllerViewModel) item;
                if (viewModel.Controller.Id == App.ApplicationService.SelectedControllerId && !viewModel.IsSelected)
                {
                    ControllersListView.SelectedItem = viewModel;
                }
            }
        }


        /// <summary>
        /// Each call attaches one more handler to the collection the application service holds at
        /// that moment. Any change to it rebuilds the rows from scratch, with no row pre-marked as
        /// selected.
        /// </summary>
        void initializeControllers(ObservableCollection<ControllerResponse> controllers)
        {
            // The null guard stops a null stored id from matching a controller whose Id is also
            // null. With no stored id, selectedController is null and the first row gets marked.
            ControllerResponse selectedController = controllers.FirstOrDefault(c =>
                App.ApplicationService.SelectedControllerId != null &&
                c.Id == App.ApplicationService.SelectedControllerId);

            ControllersListView.ItemsSource = getInitialControllerViews(controllers, selectedController);
            App.ApplicationService.Controllers.CollectionChanged +=
                (NotifyCollectionChangedEventHandler) ((sender, args) =>
                {
                    ControllersListView.ItemsSource =
                        getControllerViews(App.ApplicationService.Controllers).ToArray();
                });
        }

        /// <summary>
        /// Pull-to-refresh: the spinner is cleared once the refresh has finished, whatever its
        /// result.
        /// </summary>
        async Task controllersListView_OnRefresh()
        {
            await refreshControllers();
            ControllersListView.IsRefreshing = false;
        }
        
        async Task refreshControllers()
        {
            await Refresh(true);
        }

        /// <summary>
        /// Returns true only when the list was reloaded, and false when a subscription is required
        /// or an exception was caught. With showFailure false, the subscription check, the
        /// selection fallback and the alerts are all skipped.
        /// </summary>
        public async Task<bool> Refresh(bool showFailure)
        {
            try
            {
                IEnumerable<ControllerResponse> controllers = await App.CloudApiClient.GetControllers();
                
                if (showFailure)
                {
                    bool shouldSubscribe =
                        await App.ApplicationService.CheckIfRequiresSubscription(controllers, _alertHandler, _pageFactory);
                    if (shouldSubscribe)
                    {
                        return false;
                    }
                }

                // filter controllers by organization coming from cloud api
                controllers = App.FilterByOrganization(controllers, App.ApplicationService);
                
                // An ObservableCollection, so initializeControllers can attach its
                // CollectionChanged handler to it.
                var orderedControllers = new ObservableCollection<ControllerResponse>(
                    controllers.OrderBy((c) => c.Name));

                // Replaces the held collection; handlers attached to the previous collection stay
                // on it.
                App.ApplicationService.Controllers = orderedControllers;

                initializeControllers(orderedControllers);

                // If previous selected controller isn't here any more, select the first in the list
                if (showFailure)
                {
                    // All is true for an empty sequence, so an empty list counts as the selected
                    // controller being gone.
                    bool testSelectedGone =
                        orderedControllers.All(c => c.Id != App.ApplicationService.SelectedControllerId);
                    if (testSelectedGone)
                    {
                        // The cast holds because getInitialControllerViews returns a
                        // ControllerViewModel array.
                        IEnumerable<ControllerViewModel> controllerViews =
                            (IEnumerable<ControllerViewModel>) ControllersListView.ItemsSource;
                        // Empty list: FirstOrDefault gives null, which clears the view model's
                        // selection.
                        _viewModel.SelectedControllerViewModel = controllerViews.FirstOrDefault();
                    }
                }
            }
            catch (Exception e)
            {
                // A silent refresh (showFailure false) swallows the error and just returns false.
                if (showFailure)
                {
                    await _alertHandler.DisplayAlert(e.Message);
                }
                return false;
            }

            return true;
        }



        /// <summary>
        /// A null SelectedItem (deselection) leaves the flags as they are. Otherwise the selected
        /// row is matched by reference, so exactly that row ends up flagged; the flag is written
        /// only on rows where it changes.
        /// </summary>
        private void controllersListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedViewModel = e.SelectedItem as ControllerViewModel;

            if (selectedViewModel == null)
            {
                return;
            }

            foreach (object item in ControllersListView.ItemsSource)
            {
                var viewModel = item as ControllerViewModel;
                if (viewModel == null)
                {
                    continue;
                }
                if (ReferenceEquals(viewModel, selectedViewModel))
                {
                    viewModel.IsSelected = true;
                }
                else if (viewModel.IsSelected)
                {
                    viewModel.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// With a null selectedController the predicate holds for the first row, so that row is
        /// flagged. A non-null controller is matched by reference, and one missing from the list
        /// leaves no row flagged.
        /// </summary>
        private static IEnumerable<ControllerViewModel> getInitialControllerViews(
            IEnumerable<ControllerResponse> controllers,
            ControllerResponse selectedController)
        {
            // Materialized so the flag is set on the same instances the list displays; enumerating
            // the lazy projection again would create fresh view models.
            var controllerViews = getControllerViews(controllers).ToArray();
            ControllerViewModel selectedView = controllerViews.FirstOrDefault(v =>
                selectedController == null || ReferenceEquals(v.Controller, selectedController));
            if (selectedView != null)
            {
                selectedView.IsSelected = true;
            }

            return controllerViews;
        }

        /// <summary>
        /// Lazy projection: each enumeration builds new ControllerViewModel objects, all with
        /// IsSelected at its default.
        /// </summary>
        private static IEnumerable<ControllerViewModel> getControllerViews(
            IEnumerable<ControllerResponse> controllers)
        {
            return controllers.Select(c => new ControllerViewModel
            {
                Controller = c
            });
        }
    }
}
