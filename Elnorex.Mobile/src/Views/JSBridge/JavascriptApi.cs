/*
 * Exposes snake_case methods that return bool or Task<bool>, so outside callers can check the
 * platform and drive native screens: closing or replacing the hardware-setup pages, switching the
 * selected controller, opening the dashboard or rules tab, launching URLs and showing alerts. Each
 * UI action is queued onto the main page's dispatcher through RunOnMainThreadAsync. Any exception,
 * whether thrown there or while resolving the service, is caught and reported as false. The
 * methods share state on App.ApplicationService, such as MainPage, the selected controller and its
 * changing flags. They bracket controller switches with the "CurrentContainerChanging" and
 * "CurrentContainerChanged" messages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.AccountSetup.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.Views;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.JSBridge
{
    /// <summary>
    /// Holds no fields, so each call reads its state fresh from App.ApplicationService and the
    /// current page tree.
    /// </summary>
    public class JavascriptApi
    {


        public JavascriptApi()
        {
            
        }

        public bool is_android()
        {
            // Compares the runtime platform name, so both this and is_ios return false on any
            // platform other than Android and iOS.
            return Device.RuntimePlatform == Device.Android;
        }
        
        public bool is_ios()
        {
            return Device.RuntimePlatform == Device.iOS;
        }
        
        /// <summary>
        /// Returns true only when the top detail page is one of the three hardware views and it was
        /// popped. Any other top page, a main page that is not a RootPage, or an exception gives
        /// false.
        /// </summary>
        public async Task<bool> dismiss_popup()
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    if (appService.MainPage is RootPage rootPage)
                    {
                        // The null-conditional chain yields null instead of throwing when Detail
                        // or Navigation is missing. That null is then rejected by the check below.
                        var lastPage = rootPage?.Detail?.Navigation?.NavigationStack
                            .LastOrDefault();
                        if (lastPage != null &&
                            (lastPage is AddHardwareView ||
                             lastPage is FinishHardwareView ||
                             lastPage is AddIntegrationView))
                        {
                            // Dismiss the Hardware pages when the provision is complete for a Module.
                            await lastPage.Navigation.PopAsync();
                            return true;
                        }
                        return false;
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            // Reached only when an exception escaped the dispatched work or occurred before it was
            // queued.
            return false;
        }
        
        /// <summary>
        /// Unlike dismiss_popup, this returns true whenever the main page is a RootPage, even if no
        /// hardware view is on top and nothing was navigated.
        /// </summary>
        public async Task<bool> setup_device()
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    if (appService.MainPage is RootPage rootPage)
                    {
                        var lastPage = rootPage?.Detail?.Navigation?.NavigationStack
                            .LastOrDefault();
                        if (lastPage != null &&
                            (lastPage is AddHardwareView ||
                             lastPage is FinishHardwareView ||
                             lastPage is AddIntegrationView))
                        {
                            var pageFactory = new PageFactory(lastPage.Navigation);
                            
                            // Triggers the page to dismiss when we get back
                            RegisterControllerViewModel.JumpToWebWhenFinished = true;
                            await pageFactory.PushAutoConfigureWifiPage();
                            // The hardware page is removed only after the new page has been
                            // pushed, so the stack is never left without a visible page. Going
                            // back then skips the hardware page.
                            lastPage.Navigation.RemovePage(lastPage); 
                        }
                        return true;
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;
        }
        
        /// <summary>
        /// Same flow as setup_device, but it builds the Wi-Fi auto-configure page directly with the
        /// arguments (false, true) instead of going through the page factory.
        /// </summary>
        public async Task<bool> launch_blufi_setup()
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    if (appService.MainPage is RootPage rootPage)
                    {
                        var lastPage = rootPage?.Detail?.Navigation?.NavigationStack
                            .LastOrDefault();
                        if (lastPage != null &&
                            (lastPage is AddHardwareView ||
                             lastPage is FinishHardwareView ||
                             lastPage is AddIntegrationView))
                        {
                            var pageFactory = new PageFactory(lastPage.Navigation);
                            
                            // Triggers the page to dismiss when we get back
                            RegisterControllerViewModel.JumpToWebWhenFinished = true;
                            var autoSetupPage = new AutoConfigureWifiPage(false, true);
                            await lastPage.Navigation.PushAsync(autoSetupPage);
                            lastPage.Navigation.RemovePage(lastPage); 
                        }
                        return true;
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;
        }
        
        /// <summary>
        /// Pushes the scan-and-register page onto the root's Detail navigation rather than the
        /// hardware page's own navigation, then drops the hardware page from beneath it.
        /// </summary>
        public async Task<bool> launch_ethernet_setup()
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    if (appService.MainPage is RootPage rootPage)
                    {
                        var lastPage = rootPage?.Detail?.Navigation?.NavigationStack
                            .LastOrDefault();
                        if (lastPage != null &&
                            (lastPage is AddHardwareView ||
                             lastPage is FinishHardwareView ||
                             lastPage is AddIntegrationView))
                        {
                            var pageFactory = new PageFactory(lastPage.Navigation);

                            // Triggers the page to dismiss when we get back
                            RegisterControllerViewModel.JumpToWebWhenFinished = true;
                            var autoSetupPage = new ScanRegisterControllerPage(App.CloudApiClient);
                            await rootPage.Detail.Navigation.PushAsync(autoSetupPage);
                            lastPage.Navigation.RemovePage(lastPage);
                        }

                        return true;
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;
        }
        
        /// <summary>
        /// Unlike setup_device, this returns false when the top page is not a hardware view. It
        /// also returns false, after showing an alert, while a controller switch is still in
        /// progress.
        /// </summary>
        public async Task<bool> configure_modules()
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    if (appService.MainPage is RootPage rootPage)
                    {
                        var lastPage = rootPage?.Detail?.Navigation?.NavigationStack
                            .LastOrDefault();
                        if (lastPage != null &&
                            (lastPage is AddHardwareView ||
                             lastPage is FinishHardwareView ||
                             lastPage is AddIntegrationView))
                        {
                            var pageFactory = new PageFactory(lastPage.Navigation);

                            // This flag is set by NavigateToController for the length of a
                            // controller load, so opening modules now would act on a controller
                            // that is being replaced.
                            if (appService.IsSelectedControllerChanging)
                            {
                                var alertHandler = new AlertHandler(lastPage);
                                await alertHandler.DisplayAlert(Resources.ErrorMessages.WaitForControllerToLoad);
                                return false;
                            }
                    
                            await pageFactory.PushModulesPage();
                            lastPage.Navigation.RemovePage(lastPage); 
                            return true;
                        }
                        return false;
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;
        }
        
        /// <summary>
        /// Optionally switches to the controller named by roomId, then opens the modules page and
        /// clears the settings and hardware pages that led there. An empty or whitespace roomId
        /// skips the switch and counts as success.
        /// </summary>
        public async Task<bool> configure_modules_for_controller(string roomId)
        {
            
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    var success = false;
                    // Accepts any FlyoutPage, but NavigateToController still needs a RootPage, so
                    // a plain FlyoutPage with a roomId makes success false.
                    if (!(appService.MainPage is FlyoutPage rootPage))
                    {
                        return false;
                    }

                    if (appService.IsSelectedControllerChanging)
                    {
                        var alertHandler = new AlertHandler(appService.MainPage);
                        await alertHandler.DisplayAlert(Resources.ErrorMessages.WaitForControllerToLoad);
                        return false;
                    }
                    if (!string.IsNullOrWhiteSpace(roomId))
                    {
                        // Neither pops a page nor refreshes an already-selected controller,
                        // because the modules page is pushed next anyway.
                        success = await NavigateToController(appService, App.CloudApiClient, roomId, false, false);
                    }
                    else
                    {
                        success = true;
                    }
                    if (success)
                    {
                        var navigation = rootPage.Detail.Navigation;
                        var pageFactory = new PageFactory(navigation);
                        await pageFactory.PushModulesPage();

                        // The stack is copied to a list first, so RemovePage can change the real
                        // stack while the loop runs. Reversing the copy walks it from the top page
                        // down.
                        var stack = rootPage.Detail.Navigation?.NavigationStack?.ToList();
                        if(stack != null)
                        {
                            stack.Reverse();
                            foreach (var item in stack)
                            {
                                // The modules page just pushed is not one of these types, so it
                                // stays as the visible page.
                                if (item is SettingsMenuPage || item is AddHardwareView ||
                                    item is FinishHardwareView ||
                                    item is AddIntegrationView)
                                    navigation.RemovePage(item);
                            }
                        }
                    }
                    return success;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;

        }
        
        /// <summary>
        /// Same as navigate_to_dashboard, but it also selects the rules tab once the detail stack
        /// is back at its root.
        /// </summary>
        public Task<bool> navigate_to_rules(string roomId)
        {
            return internal_navigate_to_dashboard(roomId, true);
        }
        
        public Task<bool> navigate_to_dashboard(string roomId)
        {
            return internal_navigate_to_dashboard(roomId, false);
        }

        /// <summary>
        /// requireContainerChanged lives outside the dispatched lambda so the catch block can still
        /// see whether a refresh had been requested.
        /// </summary>
        private async Task<bool> internal_navigate_to_dashboard(string roomId, bool rulesTab)
        {
            var requireContainerChanged = false;
            var appService = App.ApplicationService;
            try
            {
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    var success = false;
                    Task refreshContainerTask = null;
                    // Sent before any work, so listeners enter their changing state even when no
                    // controller switch happens.
                    appService.SendMessage(this, "CurrentContainerChanging");
                    if (!string.IsNullOrWhiteSpace(roomId))
                    {
                        // Pops one detail page and re-fetches the controller if it is already
                        // selected. That path also sends "CurrentContainerChanged" itself.
                        success = await NavigateToController(appService, App.CloudApiClient, roomId, true, true);
                    }
                    else
                    {
                        // With no roomId the current controller is refreshed instead. The refresh
                        // task is started here but only awaited after navigation, so the UI can
                        // move first.
                        requireContainerChanged = true;
                        refreshContainerTask = appService.RefreshController();
                        success = true;
                    }

                    if (!success)
                    {
                        // A failed switch falls back to refreshing the current controller, without
                        // starting a second refresh if one is already running.
                        requireContainerChanged = true;
                        if (refreshContainerTask == null)
                        {
                            refreshContainerTask = appService.RefreshController();
                        }
                    }
                        
                    // If the main page is not a flyout, a fresh root page from the factory
                    // replaces it. Otherwise the existing detail stack is popped back to its root
                    // page.
                    if (!(appService.MainPage is FlyoutPage rootPage))
                    {
                        var pageFactory = new PageFactory();
                        rootPage = pageFactory.GetRootPage();
                        appService.MainPage = rootPage;
                    }
                    else
                    {
                        if (rootPage.Detail is NavigationPage navigationPage)
                        {
                            await navigationPage.PopToRootAsync();
                        }
                    }

                    if (rulesTab)
                    {
                        // The tab is selected only when the detail is a NavigationPage whose root
                        // is the home tabbed page.
                        if((rootPage.Detail as NavigationPage).RootPage is HomeTabbedPage homeTabbedPage)
                        {
                            homeTabbedPage.SelectRulesTab();
                        }
                    }

                    if (refreshContainerTask != null)
                    {
                        requireContainerChanged = true;
                        // Awaited last, so a failing refresh throws into the catch below after
                        // navigation has already finished.
                        await refreshContainerTask;
                    }

                    return success;
                });
            }
            catch (Exception ex)
            {
                // On failure, "CurrentContainerChanged" is sent only if a refresh had been
                // requested.
                if (requireContainerChanged)
                {
                    appService.SendMessage(this, "CurrentContainerChanged");
                }
            }

            // Reached only through the catch, so any exception makes the result false.
            return false;
        }
        public async Task<bool> open_url(string url)
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    // new Uri throws for a null or malformed url. The outer catch turns that into
                    // false instead of an error.
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri(url));
                    return true;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;
        }
        
        /// <summary>
        /// Makes controllerIdString the selected controller and returns true when that worked or it
        /// was already selected. Returns false for a non-GUID string, an unexpected page layout, an
        /// unknown controller or an exception.
        /// </summary>
        private async Task<bool> NavigateToController(IApplicationService applicationService, Elnorex.Services.CloudApi.ICloudApiClient cloudApiClient, string controllerIdString, bool popUI, bool refreshControllerIfAlreadySelected)
        {
            if (!Guid.TryParse(controllerIdString, out var controllerId))
            {
                return false;
            }

            try
            {
                if (!(applicationService.MainPage is RootPage masterPage))
                {
                    return false;
                }
                if (!(masterPage.Flyout is ControllersPage controllerPage))
                {
                    return false;
                }

                // Reloads the flyout's controller list first, so a controller added moments ago
                // can be found in Controllers.
                await controllerPage.Refresh(false);
                
                // Both the selected id and HasControllerId on the selected controller count as
                // already selected. An optional refresh then replaces a full switch.
                if (applicationService.SelectedControllerId == controllerId )
                {
                    if (refreshControllerIfAlreadySelected)
                    {
                        await applicationService.RefreshController();
                        applicationService.SendMessage(this, "CurrentContainerChanged");
                    }
                    return true;
                }
                if (applicationService.SelectedController?.HasControllerId(controllerId) == true)
                {
                    if (refreshControllerIfAlreadySelected)
                    {
                        await applicationService.RefreshController();
                        applicationService.SendMessage(this, "CurrentContainerChanged");
                    }

                    return true;
                }
                
                var appController = applicationService?.Controllers?.FirstOrDefault(c => c.HasControllerId(controllerId));
                if (appController == null)
                {
                    // One retry: after a one-second pause the list is reloaded and searched again
                    // before giving up.
                    await Task.Delay(1000);
                    await controllerPage.Refresh(false);
                    appController = applicationService?.Controllers?.FirstOrDefault(c => c.HasControllerId(controllerId));
                    if (appController == null)
                    {
                        return false;
                    }
                }

                Guid newContainerId = appController.Id;
                // If the found controller's Id is not in App.ApplicationService.Controllers, the
                // first listed controller is loaded instead, or Guid.Empty when the list is empty.
                if (App.ApplicationService.Controllers.All(c => c.Id != appController.Id))
                {
                    newContainerId = App.ApplicationService.Controllers?.FirstOrDefault()?.Id ?? Guid.Empty;
                }

                // Closes the flyout panel before any page changes, so the switch happens behind
                // the visible detail page.
                masterPage.IsPresented = false;
                if (popUI)
                {
                    await masterPage.Detail.Navigation.PopAsync();
                }
                // The changing flag and TempLoadingControllerId are set before the "Changing"
                // message and cleared before the "Changed" message. Listeners can therefore read
                // which controller is loading. configure_modules also refuses to run while the
                // flag is set.
                applicationService.IsSelectedControllerChanging = true;
                applicationService.TempLoadingControllerId = newContainerId;
                applicationService.SendMessage(this, "CurrentContainerChanging");
                applicationService.SelectedController = await cloudApiClient.GetContainer(newContainerId, true);
                applicationService.IsSelectedControllerChanging = false;
                applicationService.TempLoadingControllerId = null;
                applicationService.SendMessage(this, "CurrentContainerChanged");

                return true;
            }
            catch (Exception ex)
            {
                // The changing flag is true only if the switch had begun.
                // "CurrentContainerChanged" is sent then, so listeners that received "Changing"
                // also leave that state.
                var changingSent = applicationService.IsSelectedControllerChanging;
                applicationService.IsSelectedControllerChanging = false;
                applicationService.TempLoadingControllerId = null;
                if (changingSent)
                {
                    applicationService.SendMessage(this, "CurrentContainerChanged");
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only after the user dismisses the alert. The alert is shown on
        /// Application.Current.MainPage, while the dispatcher comes from the application service's
        /// main page.
        /// </summary>
        public async Task<bool> display_alert(string title, string message, string cancel)
        {
            try
            {
                var appService = App.ApplicationService;
                return await RunOnMainThreadAsync(appService.MainPage.Dispatcher, async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, cancel);
                    return true;
                });
            }
            catch (Exception ex)
            {
                // NOP
            }

            return false;

        }

        /// <summary>
        /// Runs action on the main thread and returns its result to the caller. The
        /// TaskCompletionSource holds the Task that action returns, not its value, so the awaits
        /// inside action also resume on the main thread.
        /// </summary>
        private async Task<T> RunOnMainThreadAsync<T>(IDispatcher dispatcher, Func<Task<T>> action)
        {
            var tcs = new TaskCompletionSource<Task<T>>();
            try
            {
                dispatcher.BeginInvokeOnMainThread(() =>
                {
                    try
                    {                        
                        // If action throws before returning a Task, the exception is stored in the
                        // completion source. That keeps it from being lost on the main thread.
                        var task = action();
                        tcs.SetResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers a dispatcher that throws while queuing the callback, so the caller still
                // gets the failure.
                tcs.TrySetException(ex);
            }

            // The first await yields the inner task once action has started, and the second yields
            // its result. Exceptions from either stage propagate to the caller.
            return await await tcs.Task;
        }

    }
}
