/*
 * Builds the home screen as a tab view with a logo in the navigation title. The Dashboard, Devices
 * and Tasks tabs show either web portal views or native dashboard pages, depending on the web-tabs
 * setting and the legacy UI option. An optional Cameras tab is followed by Rules and Journal.
 * Selection changes reach UpdateSelectedItem, which passes appearing and disappearing calls and
 * toolbar items to CustomTabView content, sets the rotation mode and sends analytics events. Size
 * changes switch between portrait and landscape chrome and may show one-time prompts, and a static
 * MessagingCenter subscription rebuilds the tab content when the legacy UI option changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Elnorex.Mobile.Areas.Journal.Views;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Models.Api;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Elnorex.Mobile.Areas.Cameras.Views;
using Elnorex.Mobile.Areas.Dashboard.Views;
using Elnorex.Mobile.Areas.Rules.Views;
using Page = Xamarin.Forms.Page;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Views.Pages
{
    public class HomeTabbedPage : LogoHeaderPage
    {
        /// <summary>
        /// The page that currently holds the MessagingCenter subscription. Subscribe removes the
        /// previous holder's subscription before replacing it, so only the most recent page reacts
        /// to the legacy UI message.
        /// </summary>
        static HomeTabbedPage instance;

        BoxView _titleViewBox;
        CachedImage _titleViewImage;

        RadTabView _tabs;
        /// <summary>
        /// Content of the tab last handled by UpdateSelectedItem. It is compared by reference to
        /// detect a real selection change and to know which CustomTabView must receive
        /// OnDisappearing.
        /// </summary>
        View _selectedUI;
        readonly RulesMenuPage _rulesMenuPage;
        readonly bool _disableCamerasPage;

        /// <summary>
        /// Null until the first size allocation, so the first call to SetLandscape or SetPortrait
        /// always applies its changes. After that it skips repeated work while the orientation
        /// stays the same.
        /// </summary>
        bool? _isPortrait;
        private IDeviceOrientation _deviceOrientation;
        /// <summary>
        /// Holds the rotate prompt only while ShowScreenPopupWhenNeeded is awaiting it, so
        /// OnSizeAllocated can dismiss it when the screen turns landscape.
        /// </summary>
        private RotateScreenPopup _rotateScreenPopup;
        /// <summary>
        /// The web views and the native dashboard pages are created on first need and kept, so
        /// switching between modes reuses the same instances.
        /// </summary>
        private WebPortal_RoomView webDashboardView;
        private WebPortal_RoomView webDevicesView;
        private WebPortal_RoomView webTasksView;

        private SensorsDashboardPage sensorsDashboardPage;
        private DevicesDashboardPage devicesDashboardPage;
        private TasksDashboardPage tasksDashboardPage;

        private TabViewItem tabDashboard;
        private TabViewItem tabDevices;
        private TabViewItem tabTasks;

        /// <summary>
        /// Reentrancy guard for ShowScreenPopupWhenNeeded, which both OnAppearing and
        /// OnSizeAllocated can start while an earlier call is still awaiting a prompt.
        /// </summary>
        bool inShowScreenPopup = false;

        /// <summary>
        /// Ensures the add-hardware page opens at most once per page instance, even though
        /// OnAppearing runs every time this page is shown again.
        /// </summary>
        bool jumpedToAddHardwareWizard = false;

        public HomeTabbedPage(bool disableCamerasPage)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            _deviceOrientation = DependencyService.Get<IDeviceOrientation>();
            
            var titleView = new Xamarin.Forms.Grid { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };

            // Fills the title area minus a 10-unit margin. Its measured height sets the logo
            // height through titleViewBox_SizeChanged.
            _titleViewBox = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10)
            };

            // it looks better if the leaf and logo are moved over a bit 
            var imageMargin = Device.RuntimePlatform == "Android"
                ? new Thickness(0, 0, 16, 0)
                : new Thickness(0);
            _titleViewImage = new CachedImage
            {
                Source = "leaf.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                CacheType = CacheType.Memory,
                CacheDuration = TimeSpan.FromMinutes(60),
                Margin = imageMargin
            };

            titleView.Children.Add(_titleViewBox);
            titleView.Children.Add(_titleViewImage);

            // Attached after both children exist, so the image is already present when the first
            // size change arrives.
            _titleViewBox.SizeChanged += titleViewBox_SizeChanged;

            NavigationPage.SetTitleView(this, titleView);

            _disableCamerasPage = disableCamerasPage;

            _rulesMenuPage = new RulesMenuPage(this, false);

            _tabs = new RadTabView();
            
            // Preserving content keeps each tab's view, including the web views, alive across tab
            // switches instead of recreating it.
            _tabs.IsContentPreserved = true;
            // Swiping between tabs is turned off whenever web tabs are supported, so tapping a
            // header is then the only way to change tabs.
            _tabs.IsContentSwipingEnabled = !ApplicationSettings.SupportWebTabs;
            _tabs.IsContentSwipingAnimationEnabled = true;
            // Headers sit at the bottom on iOS and at the top elsewhere. SetLandscape and
            // SetPortrait hide and show them.
            _tabs.HeaderPosition = Device.RuntimePlatform == "iOS" ? TabViewHeaderPosition.Bottom : TabViewHeaderPosition.Top;
            _tabs.Header.IsScrollable = true;

            Content = _tabs;

            var alert = new AlertHandler(this);

            var headerItemStyle = (Style)Application.Current.Resources["TabViewHeaderItemStyle"];
            var headerControlTemplate = (ControlTemplate)Application.Current.Resources["TabHeaderControlTemplate"];

            tabDashboard = new TabViewItem()
            {
                Header = new TabViewHeaderItemEx()
                {
                    Text = "Dashboard",
                    ImageSource = "dashboard.png",
                    Style = headerItemStyle,
                    ControlTemplate = headerControlTemplate
                }
            };

            tabDevices = new TabViewItem()
            {
                Header = new TabViewHeaderItemEx()
                {
                    Text = "Devices",
                    ImageSource = "modules.png",
                    Style = headerItemStyle,
                    ControlTemplate = headerControlTemplate
                }
            };

            tabTasks = new TabViewItem()
            {
                Header = new TabViewHeaderItemEx()
                {
                    Text = "Tasks",
                    ImageSource = "regulator_tab.png",
                    Style = headerItemStyle,
                    ControlTemplate = headerControlTemplate
                }
            };

            // Must run after the three tab items are created, because it assigns their Content and
            // reads it for comparison.
            UpdateTabsToWebOrLegacy();

            _tabs.Items.Add(tabDashboard);
            _tabs.Items.Add(tabDevices);
            _tabs.Items.Add(tabTasks);

            // When the constructor flag is true there is no Cameras tab. SelectRulesTab looks up
            // tabs by header text, so it still works without this tab.
            if (!_disableCamerasPage)
            {
                _tabs.Items.Add(new TabViewItem()
                {
                    Header = new TabViewHeaderItemEx()
                    {
                        Text = "Cameras",
                        ImageSource = "camera.png",
                        Style = headerItemStyle,
                        ControlTemplate = headerControlTemplate
                    },
                    Content = new NestCamerasPage(this)
                });
            }

            _tabs.Items.Add(new TabViewItem()
            {
                Header = new TabViewHeaderItemEx()
                {
                    Text = "Rules",
                    ImageSource = "rules.png",
                    Style = headerItemStyle,
                    ControlTemplate = headerControlTemplate
                },
                Content = _rulesMenuPage
            });

            _tabs.Items.Add(new TabViewItem()
            {
                Header = new TabViewHeaderItemEx()
                {
                    Text = "Journal",
                    ImageSource = "journal.png",
                    Style = headerItemStyle,
                    ControlTemplate = headerControlTemplate
                },
                Content = new JournalPage(this)
            });

            // Attached after all items are added. Later selection changes then reach
            // UpdateSelectedItem through this handler.
            _tabs.PropertyChanged += tabs_PropertyChanged;
            
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetOffscreenPageLimit(this, 10);
            
            // Handles whatever item is selected at this point, since any selection made while
            // items were being added happened before the PropertyChanged handler was attached.
            UpdateSelectedItem();

            // Registers this page for the legacy UI message and drops any earlier HomeTabbedPage's
            // registration.
            Subscribe(this);
        }

        /// <summary>
        /// Web portal views are used only when the settings flag supports web tabs and the legacy
        /// UI option is off; otherwise the native dashboard pages are used. Content is reassigned
        /// only when it differs, so repeated calls leave the current views in place. The
        /// {controller_id} placeholder in each path is passed unchanged to WebPortal_RoomView
        /// together with the cloud API client.
        /// </summary>
        void UpdateTabsToWebOrLegacy()
        {
            if(ApplicationSettings.SupportWebTabs && App.ApplicationService.EnableLegacyUI == false)
            {
                if (webDashboardView == null)
                {
                    webDashboardView = new WebPortal_RoomView(this, "rooms/dashboard/{controller_id}?mobileapp=true", App.CloudApiClient);
                }

                if (webDevicesView == null)
                {
                    webDevicesView = new WebPortal_RoomView(this, "rooms/dashboard/{controller_id}/devices?mobileapp=true", App.CloudApiClient);
                }

                if (webTasksView == null)
                {
                    webTasksView = new WebPortal_RoomView(this, "rooms/dashboard/{controller_id}/manualtasks?mobileapp=true", App.CloudApiClient);
                }

                if (tabDashboard.Content != webDashboardView)
                {
                    tabDashboard.Content = webDashboardView;
                }

                if (tabDevices.Content != webDevicesView)
                {
                    tabDevices.Content = webDevicesView;
                }

                if (tabTasks.Content != webTasksView)
                {
                    tabTasks.Content = webTasksView;
                }
            }
            else
            {
                if (sensorsDashboardPage == null)
                {
                    sensorsDashboardPage = new SensorsDashboardPage(this);
                }

                if (devicesDashboardPage == null)
                {
                    devicesDashboardPage = new DevicesDashboardPage(this);
                }

                if (tasksDashboardPage == null)
                {
                    tasksDashboardPage = new TasksDashboardPage(this);
                }

                if (tabDashboard.Content != sensorsDashboardPage)
                {
                    tabDashboard.Content = sensorsDashboardPage;
                }

                if (tabDevices.Content != devicesDashboardPage)
                {
                    tabDevices.Content = devicesDashboardPage;
                }

                if (tabTasks.Content != tasksDashboardPage)
                {
                    tabTasks.Content = tasksDashboardPage;
                }
            }
        }

        /// <summary>
        /// Removes the messaging subscription when the page is garbage collected. This runs on the
        /// finalizer thread, at a time the runtime chooses.
        /// </summary>
        ~HomeTabbedPage()
        {
            UnSubscribe(this);
        }
        
        /// <summary>
        /// Returns early only when the page is already landscape (false), so both null and true
        /// proceed. Landscape hides every tab header, the navigation bar and the status bar. A
        /// negative vertical margin of 12 units pulls the tab view into the freed space.
        /// </summary>
        void SetLandscape()
        {
            if (_isPortrait == false)
                return;
            
            _isPortrait = false;
            
            foreach (var tab in _tabs.Items)
            {
                tab.Header.IsVisible = false;
            }

            _tabs.Margin = new Thickness(0, -12);
            
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IStatusBarService>().HideStatusBar();
        }

        /// <summary>
        /// GetValueOrDefault treats null as false, so the first call, made while the orientation is
        /// still unknown, applies the portrait settings.
        /// </summary>
        void SetPortrait()
        {
            if (_isPortrait.GetValueOrDefault())
                return;
                
            _isPortrait = true;
            
            foreach (var tab in _tabs.Items)
            {
                tab.Header.IsVisible = true;
            }

            _tabs.Margin = new Thickness(0, 0);
            
            NavigationPage.SetHasNavigationBar(this, true);
            DependencyService.Get<IStatusBarService>().ShowStatusBar();
        }

        /// <summary>
        /// Does nothing if no tab has the exact header text "Rules" or if that tab is already
        /// selected. Setting SelectedItem also fires the PropertyChanged handler, and the reference
        /// check in UpdateSelectedItem makes the second of the two runs do nothing.
        /// </summary>
        public void SelectRulesTab()
        {
            var tabItem = _tabs?.Items?.Where(i => (i.Header as TabViewHeaderItemEx)?.Text == "Rules").FirstOrDefault();

            if (tabItem == null  || _tabs.SelectedItem == tabItem)
                return;

            _tabs.SelectedItem = tabItem;
            UpdateSelectedItem();
        }

        void tabs_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                UpdateSelectedItem();
            }             
        }

        /// <summary>
        /// Copies the box height to the logo's HeightRequest, ignoring the zero heights reported
        /// before layout.
        /// </summary>
        void titleViewBox_SizeChanged(object sender, EventArgs e)
        {
            if (_titleViewBox.Height > 0)
            {
                _titleViewImage.HeightRequest = _titleViewBox.Height;
            }
        }

        /// <summary>
        /// Each tab whose content is a CustomTabView gets the back press first. The messaging
        /// subscription is then removed, and the base result is returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            foreach (var tab in _tabs.Items)
            {
                if (tab.Content is CustomTabView)
                {
                    ((CustomTabView)tab.Content).OnBackButtonPressed();
                }
            }

            UnSubscribe(this);
            
            return base.OnBackButtonPressed();
        }
        
        /// <summary>
        /// When the selection changes, calls OnDisappearing on the old content and clears the page
        /// toolbar if that content is a CustomTabView. It then calls OnAppearing on the new
        /// CustomTabView and copies its toolbar items onto the page. _selectedUI is assigned before
        /// any await, so a second call for the same content returns at once. As an async void
        /// method, any failure from TrackAsync is not seen by callers.
        /// </summary>
        async void UpdateSelectedItem()
        {
            var selectedItem = (_tabs.SelectedItem as TabViewItem)?.Content;
            
            if (_selectedUI != selectedItem)
            {
                if (_selectedUI != null && _selectedUI is CustomTabView)
                {
                    ((CustomTabView) _selectedUI).OnDisappearing();
                    ToolbarItems.Clear();
                }
                
                _selectedUI = selectedItem;
                if (selectedItem != null && selectedItem is CustomTabView)
                {
                    var selectedCustomTab = (CustomTabView) selectedItem;
                    selectedCustomTab.OnAppearing();
                    foreach (var item in selectedCustomTab.ToolbarItems)
                        ToolbarItems.Add(item);
                }
                
                // Re-evaluated on every change, because auto-rotation depends on whether the new
                // content is a web view.
                EnableAutoRotation();
                
                // Only the native dashboard pages, Rules and Journal record an analytics event.
                // Web views and the cameras page record none.
                if (_selectedUI is SensorsDashboardPage)
                {
                    await App.MixPanelService.TrackAsync("Navigate To - Dashboard");
                }
                else if (_selectedUI is DevicesDashboardPage)
                {
                    await App.MixPanelService.TrackAsync("Navigate To - Devices");
                }
                else if (_selectedUI is TasksDashboardPage)
                {
                    await App.MixPanelService.TrackAsync("Navigate To - Tasks");
                }
                else if (_selectedUI is RulesMenuPage)
                {
                    await App.MixPanelService.TrackAsync("Navigate To - Rules");
                }
                else if (_selectedUI is JournalPage)
                {
                    await App.MixPanelService.TrackAsync("Navigate To - Journal");
                }                
            }
        }

        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Width greater than height counts as landscape, and equal sizes count as portrait.
            // For example, 800x400 hides the chrome and dismisses the rotate prompt, while 400x800
            // restores the chrome and may show a one-time prompt.
            if (width > height)
            {
                SetLandscape();
                _rotateScreenPopup?.Dismiss(null);
            }
            else
            {
                SetPortrait();
                await ShowScreenPopupWhenNeeded();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Applied again on each appearance, because OnDisappearing locks the screen to
            // portrait.
            EnableAutoRotation();

            await ShowScreenPopupWhenNeeded();

            // Runs only after any prompt from the previous step has been closed.
            await JumpToAddHardwareWizardIfNoControllers();
        }

        /// <summary>
        /// Opens the page only when the controller list exists and is empty. If the service or the
        /// list is null, the comparison yields null rather than false, so nothing happens.
        /// </summary>
        private async Task JumpToAddHardwareWizardIfNoControllers()
        {
            if (this.jumpedToAddHardwareWizard == false)
            { 
                if(App.ApplicationService?.Controllers?.Any() == false)
                {
                    jumpedToAddHardwareWizard = true;

                    var pageFactory = new PageFactory(Navigation);
                    await pageFactory.AddHardwarePage();
                }
            }
        }

        /// <summary>
        /// Runs only when web tabs are supported and the page has a measured size that is taller
        /// than wide. The first qualifying call shows the notice alert and sets ShownLegacyPopup. A
        /// later call shows the rotate popup once and sets ShownRotateScreenPopup. Each call shows
        /// at most one of the two. Exceptions clear the popup reference and are swallowed, and the
        /// guard is always released.
        /// </summary>
        private async Task ShowScreenPopupWhenNeeded()
        { 
            if (this.inShowScreenPopup)
            {
                return;
            }

            try
            {
                this.inShowScreenPopup = true;

                if (this._rotateScreenPopup == null)
                {
                    //if screen is tall
                    if (ApplicationSettings.SupportWebTabs &&  Width > 0 && Height > 0 && (Height > Width))
                    {
                        if (App.ApplicationService.ShownLegacyPopup == false)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Portal 2.0 is coming to the Mobile App! You can temporarily disable new features in settings.", "OK");
                            App.ApplicationService.ShownLegacyPopup = true;
                        }
                        else
                        {
                            if (App.ApplicationService.ShownRotateScreenPopup == false)
                            {
                                this._rotateScreenPopup = new RotateScreenPopup();
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.ShowPopupAsync(this._rotateScreenPopup);
                                App.ApplicationService.ShownRotateScreenPopup = true;
                                // Cleared once ShowPopupAsync completes, so OnSizeAllocated has
                                // nothing to dismiss after the popup closes.
                                this._rotateScreenPopup = null;
                            }
                        }
                    }
                }
            }
            catch
            {
                this._rotateScreenPopup = null;
            }
            finally
            {
                this.inShowScreenPopup = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Locks the screen to portrait while this page is hidden.
            DisableAutoRotation();
        }

        void EnableAutoRotation()
        {
            // Auto-rotation requires all of the following: the selected content is a
            // WebPortal_RoomView, web tabs are supported, the device service reports sensor
            // rotation, and the legacy UI is off. Every other case locks the screen to portrait.
            if (this._selectedUI != null && this._selectedUI is WebPortal_RoomView && ApplicationSettings.SupportWebTabs && _deviceOrientation.SupportsSensorRotation() && App.ApplicationService.EnableLegacyUI == false)
            {
                _deviceOrientation.SetAutoRotateMode();
            }
            else
            {
                _deviceOrientation.LockPortrait();
            }
        }

        void DisableAutoRotation()
        {
            _deviceOrientation.LockPortrait();
        }

        /// <summary>
        /// The handler captures the page and runs on the main thread. It swaps the tab content,
        /// then re-runs the selection logic so the new content of the current tab gets OnAppearing
        /// and its toolbar items.
        /// </summary>
        static void Subscribe(HomeTabbedPage page)
        {
            if (instance != page)
            {
                UnSubscribe(instance);
            }
            instance = page;  

            MessagingCenter.Subscribe<ApplicationService>(page, "EnableLegacyUIChanged", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    page.UpdateTabsToWebOrLegacy();
                    page.UpdateSelectedItem();

                });

            }); 
        }

        /// <summary>
        /// The null check covers the first Subscribe call, when no instance is stored yet. The
        /// static instance field is not cleared here.
        /// </summary>
        static void UnSubscribe(HomeTabbedPage page)
        {
            if (page == null)
                return;

            MessagingCenter.Unsubscribe<ApplicationService>(page, "EnableLegacyUIChanged");
        }
    }
}
