/*
 * Declares how app code gets its top-level pages and pushes detail pages, so callers depend only
 * on this contract and not on how pages are built. Three members hand back a Page or FlyoutPage at
 * once for the caller to place. Every other member returns a Task that the caller awaits. Most
 * push methods take the response object or view model for the item being opened.
 */
using System;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// Provides flyouts for the main menu and factories for pages.
    /// </summary>
    public interface IPageFactory
    {
        Page GetLoginPage();
        Page GetResetPasswordNavigationPage();
        /// <summary>
        /// Unlike the two members above, returns a FlyoutPage, the Xamarin.Forms type that pairs a
        /// flyout menu with a detail page.
        /// </summary>
        FlyoutPage GetRootPage();
        /// <summary>
        /// Takes no argument, so which page is removed is left to the implementation.
        /// </summary>
        Task PopNavigation();
        Task PushAlertDetailsPage(SensorAlertResponse alert);
        Task PushAutoConfigureWifiPage(bool updateControllerWiFiOnly);
        Task AddHardwarePage();
        Task AddIntegrationPage();
        Task FinishHardwarePage(Guid controllerId, ProductType productType);
        Task PushCalendarPage(JournalViewModel journalViewModel);
        Task PushControllerConnectedPage();
        Task PushControllerProfilePage();
        /// <summary>
        /// Both GUIDs are nullable, so a caller may pass null for either.
        /// </summary>
        Task PushCreateAggregateModulePage(Guid? moduleGuid, Guid? containerGuid, ProductType productType, string vendorProductName);
        Task PushDeviceDetailsPage(ModuleResponse module, DeviceResponse device);
        Task PushDosingRecipesPage();
        Task PushImageDetailsPage(JournalImageViewModel journalImageViewModel);
        Task PushManualConfigureWifiPage();
        Task PushManualTaskDetailsPage(ManualTaskResponse timer);
        Task PushModuleDetailsPage(ModuleResponse module, bool hasNutrientControllerExpansion);
        Task PushModulesPage();
        Task PushMotorControlsPage();
        Task PushMotorControlDetailsPage(ModuleResponse module);
        Task PushNoteDetailsPage(JournalNoteViewModel journalNoteViewModel);
        Task PushPreferencesPage();
        Task PushWebViewPage(string title, string url);
        /// <summary>
        /// Unlike most members, these two take services as arguments besides data.
        /// </summary>
        Task PushRegisterModulesPage(ModulesViewModel modulesViewModel, IHapticFeedbackService hapticFeedbackService);
        Task PushScanRegisterModulePage(ModuleResponse linkToModule, ModulesViewModel modulesViewModel, IHapticFeedbackService hapticFeedbackService);
        Task PushScheduleDetailsPage(DeviceScheduleResponse schedule);
        Task PushSensorDetailsPage(ModuleResponse module, SensorResponse sensor);
        Task PushSensorTriggerDetailsPage(DeviceSensorTriggerResponse sensorTrigger);
        Task PushTimerDetailsPage(DeviceTimerResponse timer);
        Task PushCropSteeringDetailsPage(CropSteeringProgramResponse cropSteering);
    }
}
