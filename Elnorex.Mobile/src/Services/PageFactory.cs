/*
 * Creates the app's pages and pushes them on the navigation it was given; made without one, it
 * pushes on the navigation of the page the application shows (the flyout's detail page when the
 * root page is shown).
 */
using System;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Areas.Journal.Views;
using Elnorex.Mobile.Areas.Modules.Views;
using Elnorex.Mobile.Areas.Rules.Views;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Xamarin.Forms;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Services
{
    public class PageFactory : IPageFactory
    {
        /// <summary>
        /// Null when made with the parameterless constructor; the navigation property then falls
        /// back to the shown page.
        /// </summary>
        private readonly INavigation _navigation;

        /// <summary>
        /// Without navigation, every push and pop looks up the shown page again at call time, so a
        /// page change between calls changes which stack is used.
        /// </summary>
        public PageFactory()
        {
        }

        /// <summary>
        /// Every push and pop goes to this navigation, whatever page the application currently
        /// shows.
        /// </summary>
        public PageFactory(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// The Get methods only build a page and push nothing; the caller decides where it goes,
        /// for example as the application's MainPage.
        /// </summary>
        public Page GetLoginPage() => new LoginPage();

        /// <summary>
        /// Wrapped in a NavigationPage so that the reset page gets its own navigation stack when it
        /// is shown on its own.
        /// </summary>
        public Page GetResetPasswordNavigationPage() => new NavigationPage(new ResetPasswordPage(true));

        /// <summary>
        /// Returned as a FlyoutPage; when it becomes the main page, parameterless factories push on
        /// its Detail.
        /// </summary>
        public FlyoutPage GetRootPage() => new RootPage();

        /// <summary>
        /// Pops from the same stack the Push methods use, so a pop undoes the last push made
        /// through this factory's navigation.
        /// </summary>
        public Task PopNavigation() => navigation.PopAsync();

        public Task PushAlertDetailsPage(SensorAlertResponse alert) => push(new AlertDetailsPage(alert));

        public Task PushAutoConfigureWifiPage(bool updateControllerWiFiOnly = false)
            => push(new AutoConfigureWifiPage(updateControllerWiFiOnly, false));

        public Task AddHardwarePage() => push(new AddHardwareView());

        public Task AddIntegrationPage() => push(new AddIntegrationView());

        public Task FinishHardwarePage(Guid controllerId, ProductType productType)
            => push(new FinishHardwareView(controllerId, productType));

        public Task PushCalendarPage(JournalViewModel journalViewModel) => push(new CalendarPage(journalViewModel));

        public Task PushControllerConnectedPage() => push(new ControllerConnectedPage());

        public Task PushControllerProfilePage() => push(new ControllerProfilePage(false, false));

        public Task PushCreateAggregateModulePage(Guid? moduleGuid, Guid? containerGuid, ProductType productType, string vendorProductName)
            => push(new CreateAggregateModulePage(moduleGuid, containerGuid, productType, vendorProductName));

        public Task PushDeviceDetailsPage(ModuleResponse module, DeviceResponse device) => push(new DeviceDetailsPage(module, device));

        public Task PushDosingRecipesPage() => push(new DosingRecipesPage());

        public Task PushImageDetailsPage(JournalImageViewModel journalImageViewModel) => push(new ImageDetailsPage(journalImageViewModel));

        public Task PushManualConfigureWifiPage() => push(new ManualConfigureWifiPage());

        public Task PushManualTaskDetailsPage(ManualTaskResponse timer) => push(new ManualTaskDetailsPage(timer));

        /// <summary>
        /// The module page finds out itself whether the controller has a nutrient expansion.
        /// </summary>
        public Task PushModuleDetailsPage(ModuleResponse module, bool hasNutrientControllerExpansion) => push(new ModuleDetailsPage(module));

        public Task PushModulesPage() => push(new ModulesPage());

        public Task PushMotorControlsPage() => push(new MotorControlsPage());

        public Task PushMotorControlDetailsPage(ModuleResponse module) => push(new MotorControlDetailsPage(module));

        public Task PushNoteDetailsPage(JournalNoteViewModel journalNoteViewModel) => push(new NoteDetailsPage(journalNoteViewModel));

        public Task PushPreferencesPage() => push(new PreferencesPage());

        public Task PushWebViewPage(string title, string url) => push(new WebViewPage(title, url));

        public Task PushRegisterModulesPage(ModulesViewModel modulesViewModel, IHapticFeedbackService hapticFeedbackService)
            => push(new RegisterModulesPage(modulesViewModel, hapticFeedbackService));

        public Task PushScanRegisterModulePage(ModuleResponse linkToModule, ModulesViewModel modulesViewModel, IHapticFeedbackService hapticFeedbackService)
            => push(new ScanRegisterModulePage(linkToModule, modulesViewModel, hapticFeedbackService));

        public Task PushScheduleDetailsPage(DeviceScheduleResponse schedule) => push(new ScheduleDetailsPage(schedule));

        public Task PushSensorDetailsPage(ModuleResponse module, SensorResponse sensor) => push(new SensorDetailsPage(module, sensor));

        public Task PushSensorTriggerDetailsPage(DeviceSensorTriggerResponse sensorTrigger) => push(new SensorTriggerDetailsPage(sensorTrigger));

        public Task PushTimerDetailsPage(DeviceTimerResponse timer) => push(new TimerDetailsPage(timer));

        public Task PushCropSteeringDetailsPage(CropSteeringProgramResponse cropSteering) => push(new CropSteeringDetailsPage(cropSteering));

        /// <summary>
        /// Every Push method goes through here, so all of them share one choice of stack.
        /// </summary>
        private Task push(Page page) => navigation.PushAsync(page);

        private INavigation navigation
        {
            get
            {
                // A navigation given to the constructor always wins over the page the application
                // shows.
                if (_navigation != null)
                    return _navigation;

                // Read at each call, so the result follows whatever page is the main page at that
                // moment.
                var mainPage = Application.Current.MainPage;
                // With the root flyout shown, pages go on the detail's stack, so the flyout menu
                // stays in place; any other main page pushes on its own navigation.
                return mainPage is FlyoutPage flyoutPage ? flyoutPage.Detail.Navigation : mainPage.Navigation;
            }
        }
    }
}
