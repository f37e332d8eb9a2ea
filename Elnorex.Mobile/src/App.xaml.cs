/*
 * Starts the app and keeps its shared services and live cloud connection running across the app's
 * lifecycle. The platform project calls Init with device-specific services; the constructor then
 * builds the cloud, sensor, module and rule services once per process and picks the first page.
 * OnStart and OnResume fetch credentials, start a one-second timer that drives SignalRService.Tick
 * on the main thread, and subscribe to its firmware and configuration events. OnSleep unsubscribes
 * those events. The handlers turn the events into toasts on MainPage. Most services sit in static
 * properties, many backed by the shared AppServices instance, so every page reads the same
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using OneSignalSDK.Xamarin;
using Elnorex.Mobile.Services;
using Elnorex.Services.CloudApi;
using Xamarin.CommunityToolkit.Extensions;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Services;
using Elnorex.Models.Api;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Mobile.Resources;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Id of the newest one-second timer; older timers compare their own id against it and stop
        /// once it no longer matches.
        /// </summary>
        private string currentTimerId;
        private bool _isControllerUpdateStarted;

        /// <summary>
        /// Static, so the services stored here outlive any single App instance and are shared with
        /// the rest of the app.
        /// </summary>
        public static AppServices AppServices { get; } = new AppServices();

        public static IApplicationService ApplicationService
        {
            get => AppServices.ApplicationService;
            private set => AppServices.ApplicationService = value;
        }

        public static IConfigureWifiService ConfigureWifiService { get; private set; }

        public static ICloudApiClient CloudApiClient
        {
            get => AppServices.CloudApiClient;
            private set => AppServices.CloudApiClient = value;
        }

        public static IMixPanelService MixPanelService
        {
            get => AppServices.MixPanelService;
            private set => AppServices.MixPanelService = value;
        }

        public static ISensorReadingsUpdater SensorReadingsUpdater { get; set; }

        public static IDeviceStatesUpdater DeviceStatesUpdater { get; set; }

        public static IManualTasksUpdater ManualTasksUpdater { get; set; }

        public static IModulesService ModulesService { get; private set; }

        public static IRulesUpdateService RulesUpdateService
        {
            get => AppServices.RulesUpdateService;
            private set => AppServices.RulesUpdateService = value;
        }

        public static IPushNotificationService PushNotificationService { get; set; }

        public static ISensorReadingConverter SensorReadingConverter
        {
            get => AppServices.SensorReadingConverter;
            private set => AppServices.SensorReadingConverter = value;
        }

        public static ITimeZoneService TimeZoneService { get; private set; }

        public static IControllerService ControllerService { get; private set; }

        public static ITcpClientWrapper TcpClientWrapper { get; private set; }

        public static IHapticFeedbackService HapticFeedbackService { get; private set; }

        public static IDateTimeFormatter DateTimeFormatter { get; private set; }

        public static IBiometricService BiometricService { get; private set; }

        public static IUserInteractionService UserInteractionService { get; private set; }

        public static IUserIdleService UserIdleService { get; private set; }

        public static ISignalRService SignalRService { get; private set; }

        public static IBlufiService BlufiService { get; private set; }

        public string UserName { get; set; }

        /// <summary>
        /// Calendar initialisation runs before InitializeComponent so any culture-dependent parsing
        /// during startup already has the calendars loaded.
        /// </summary>
        public App()
        {
            FixCrashWhenRunInArabicOrOtherCalendars();

            InitializeComponent();

            Current.Resources.Add(Styles.ContentPageStyle);
            Current.Resources.Add(Styles.NavigationPageStyle);
            Current.Resources.Add(Styles.LabelStyle);
            Current.Resources.Add(Styles.FormTitleLabelStyle);
            Current.Resources.Add(Styles.EnabledLabelStyle);
            Current.Resources.Add(Styles.EntryStyle);
            Current.Resources.Add(Styles.DoneEntryStyle);
            Current.Resources.Add(Styles.StackLayoutStyle);
            Current.Resources.Add(Styles.ListViewStyle);
            Current.Resources.Add(Styles.GradientButtonStyle);

            // Services are built only the first time; a later App instance in the same process
            // reuses them and only re-points ApplicationService.App at itself. Build order
            // matters: the converter needs the unit settings from ApplicationService, the cloud
            // client needs the converter, and the module and rule services need both the client
            // and the controller service.
            if (ApplicationService == null)
            {
                ApplicationService = new ApplicationService { App = this };
                SensorReadingConverter = new SensorReadingConverter(ApplicationService.TemperatureUnitOfMeasure, ApplicationService.TdsUnitOfMeasure, ApplicationService.VpdUnitOfMeasure, ApplicationService.LightLevelUnitOfMeasure);
                CloudApiClient = Elnorex.Services.CloudApi.CloudApiClient.Instance(ApplicationSettings.CloudApiUri, null, 30000, SensorReadingConverter);
                // getControllerService passes the current SignalRService, so Init must run before
                // the first App constructor for the controller service to receive a non-null
                // instance.
                ControllerService = getControllerService();
                ModulesService = new ModulesService(ApplicationService, CloudApiClient, ControllerService);
                RulesUpdateService = new RulesUpdateService(CloudApiClient, ControllerService);
                MixPanelService = new MixPanelService();
            }
            else
            {
                ApplicationService.App = this;
            }

            if(ApplicationSettings.IsOneSignalConfigured)
            {
                OneSignal.Default.Initialize("YOUR_ONESIGNAL_APP_ID");
            }

            // Users who have not accepted the terms see them first, wrapped in a NavigationPage;
            // everyone else goes straight to the login page.
            if (!ApplicationService.TermsOfServiceAccepted)
            {
                ApplicationService.MainPage = new NavigationPage(new TermsOfServicePage(false));
            }
            else
            {
                ApplicationService.MainPage = new LoginPage();
            }

            PageAppearing += App_PageAppearing;
        }

        /// <summary>
        /// Leaving the Wi-Fi setup and controller registration pages drops the Bluetooth
        /// provisioning device. CurrentDevice is cleared before awaiting Disconnect, so another
        /// page appearing during the wait finds no device and does not disconnect it a second time.
        /// </summary>
        private async void App_PageAppearing(object sender, Page page)
        {
            var blufiPages = page is AutoConfigureWifiPage ||
                            page is ControllerConnectedPage ||
                            page is ConfigureControllerWifiPage ||
                            page is ManualConfigureWifiPage ||
                            page is RegisterControllerPage;
            if (!blufiPages && BlufiService?.CurrentDevice is IBlufiDevice currentDevice)
            {
                BlufiService.CurrentDevice = null;
                await currentDevice.Disconnect();
            }
        }

        /// <summary>
        /// Receives the platform-specific services. The last two parameters are optional and stay
        /// null when omitted. SignalRService is created only once, but its Url is refreshed on
        /// every call.
        /// </summary>
        public static void Init(
            IConfigureWifiService configureWifiService,
            IPushNotificationService pushNotificationService,
            ITimeZoneService timeZoneService,
            ITcpClientWrapper tcpClientWrapper,
            IHapticFeedbackService hapticFeedbackService,
            IDateTimeFormatter dateTimeFormatter,
            IBiometricService biometricService,
            IUserInteractionService userInteractionService = null,
            IBlufiService blufiService = null)
        {
            ConfigureWifiService = configureWifiService;
            PushNotificationService = pushNotificationService;
            TimeZoneService = timeZoneService;
            TcpClientWrapper = tcpClientWrapper;
            HapticFeedbackService = hapticFeedbackService;
            DateTimeFormatter = dateTimeFormatter;
            BiometricService = biometricService;
            UserInteractionService = userInteractionService;
            BlufiService = blufiService;

            if (SignalRService == null)
            {
                SignalRService = new SignalRService();
            }

            SignalRService.Url = ApplicationSettings.CloudApiUri.ToString();

            // UserIdleService is created only when an interaction service is supplied; the
            // lifecycle methods check it for null before toggling it.
            if (userInteractionService != null)
            {
                UserIdleService = new UserIdleService(userInteractionService);
            }
        }

        /// <summary>
        /// UpdateClientIdHeader is started without being awaited. The access token is awaited and
        /// then shared with SignalR before the timer starts, so the first Tick already has the
        /// token.
        /// </summary>
        protected override async void OnStart()
        {
            UpdateClientIdHeader();
            ApplicationService.SendMessage(this, "AppResuming");

            CloudApiClient.AccessToken = await ApplicationService.GetApiAccessToken();
            SignalRService.Token = CloudApiClient.AccessToken;
            if (UserIdleService != null)
            {
                UserIdleService.Enabled = true;
            }
            StartSignalRTimer();
        }

        /// <summary>
        /// Only IsRunning is cleared here. The one-second timer keeps firing until a later
        /// StartSignalRTimer replaces currentTimerId.
        /// </summary>
        protected override void OnSleep()
        {
            ApplicationService.SendMessage(this, "AppSleeping");

            if (UserIdleService != null)
            {
                UserIdleService.Enabled = false;
            }

            SignalRService.IsRunning = false;
            SignalRService.FirmwareUpdateStatus -= SignalRService_FirmwareUpdateStatus;
            SignalRService.ConfigAPILoading -= SignalRService_ConfigAPILoading;
            SignalRService.ConfigAPICompleted -= SignalRService_ConfigAPICompleted;
            SignalRService.ConfigStorageLoading -= SignalRService_ConfigStorageLoading;
            SignalRService.ConfigStorageCompleted -= SignalRService_ConfigStorageCompleted;
        }

        /// <summary>
        /// Unlike OnStart, no new access token is fetched; SignalR keeps the token it was given at
        /// start.
        /// </summary>
        protected override void OnResume()
        {
            UpdateClientIdHeader();

            ApplicationService.SendMessage(this, "AppResuming");
            if (UserIdleService != null)
            {
                UserIdleService.Enabled = true;
            }
            StartSignalRTimer();
        }

        /// <summary>
        /// Each call starts a new repeating timer under a fresh id. For example, if start sets id
        /// "a" and a resume then sets "b", timer "a" returns false on its next tick and
        /// Device.StartTimer stops it, so only one timer survives. Tick is also called once right
        /// away instead of waiting a second.
        /// </summary>
        private void StartSignalRTimer()
        {
            var localTimerId = Guid.NewGuid().ToString();

            SignalRService.IsRunning = true;
            Device.StartTimer(TimeSpan.FromSeconds(1), () => Tick(localTimerId));
            currentTimerId = localTimerId;
            Tick(localTimerId);

            // Removing each handler before adding it keeps exactly one subscription per event,
            // even though this method runs on both start and every resume.
            SignalRService.FirmwareUpdateStatus -= SignalRService_FirmwareUpdateStatus;
            SignalRService.ConfigAPILoading -= SignalRService_ConfigAPILoading;
            SignalRService.ConfigAPICompleted -= SignalRService_ConfigAPICompleted;
            SignalRService.ConfigStorageLoading -= SignalRService_ConfigStorageLoading;
            SignalRService.ConfigStorageCompleted -= SignalRService_ConfigStorageCompleted;

            SignalRService.FirmwareUpdateStatus += SignalRService_FirmwareUpdateStatus;
            SignalRService.ConfigAPILoading += SignalRService_ConfigAPILoading;
            SignalRService.ConfigAPICompleted += SignalRService_ConfigAPICompleted;
            SignalRService.ConfigStorageLoading += SignalRService_ConfigStorageLoading;
            SignalRService.ConfigStorageCompleted += SignalRService_ConfigStorageCompleted;
        }

        /// <summary>
        /// The return value tells Device.StartTimer whether to keep repeating. The try only covers
        /// queuing the work; an exception thrown inside SignalRService.Tick happens later on the
        /// main thread and is not caught here.
        /// </summary>
        private bool Tick(string localTimerId)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SignalRService.Tick();
                });
            }
            catch (System.Exception)
            {
                return currentTimerId == localTimerId;
            }

            return currentTimerId == localTimerId;
        }

        /// <summary>
        /// The status is matched case-insensitively, so "Success" and "SUCCESS" both give the
        /// completion toast. A null or unknown status leaves message null, and no toast is shown.
        /// </summary>
        private void SignalRService_FirmwareUpdateStatus(object sender, SignalREventArg<string> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                string message = null;

                switch(e.Value?.ToLowerInvariant())
                {
                    case "started":
                        message = DialogPrompts.ControllerFirmwareUpdateInProgress;
                        break;

                    case "success":
                        message = DialogPrompts.ControllerFirmwareUpdateComplete;
                        break;

                    case "update_timeout":
                        message = DialogPrompts.ControllerFirmwareUpdateTimedOut;
                        break;

                    case "failed":
                        message = DialogPrompts.ControllerFirmwareUpdateFailed;
                        break;
                }

                if (!string.IsNullOrWhiteSpace(message) && MainPage != null)
                {
                    // Toasts in these handlers stay for 5000 ms, and only when a MainPage exists.
                    await MainPage.DisplayToastAsync(message, 5000);
                }
            });
        }

        private void SignalRService_ConfigAPILoading(object sender, SignalREventArg<bool> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (MainPage == null)
                {
                    return;
                }

                _isControllerUpdateStarted = true;
                await MainPage.DisplayToastAsync(DialogPrompts.ControllerConfigUpdateStarted, 5000);
            });
        }

        /// <summary>
        /// The flag is reset before the MainPage check so it clears even when no page can show the
        /// toast. A true value reports success and false reports failure, and the controller is
        /// refreshed in both cases before the toast.
        /// </summary>
        private void SignalRService_ConfigAPICompleted(object sender, SignalREventArg<bool> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _isControllerUpdateStarted = false;

                if (MainPage == null)
                {
                    return;
                }

                var message = e.Value ? DialogPrompts.ControllerConfigUpdateCompleted : DialogPrompts.ControllerConfigUpdateFailed;
                ApplicationService?.RefreshController();
                await MainPage.DisplayToastAsync(message, 5000);
            });
        }

        /// <summary>
        /// Marks an update as started, the same as ConfigAPILoading, but shows a different prompt.
        /// </summary>
        private void SignalRService_ConfigStorageLoading(object sender, SignalREventArg<bool> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (MainPage == null)
                {
                    return;
                }

                _isControllerUpdateStarted = true;
                await MainPage.DisplayToastAsync(DialogPrompts.ControllerConfigLoadFromAPIFailed, 5000);
            });
        }

        /// <summary>
        /// Same flow as ConfigAPICompleted: the flag is cleared first, then the controller is
        /// refreshed and the result toast shown.
        /// </summary>
        private void SignalRService_ConfigStorageCompleted(object sender, SignalREventArg<bool> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _isControllerUpdateStarted = false;

                if (MainPage == null)
                {
                    return;
                }

                var message = e.Value ? DialogPrompts.ControllerConfigUpdateCompleted : DialogPrompts.ControllerConfigUpdateFailed;
                ApplicationService?.RefreshController();
                await MainPage.DisplayToastAsync(message, 5000);
            });
        }

        private static IControllerService getControllerService()
        {
            return new SignalRControllerService(SignalRService);
        }

        /// <summary>
        /// Only a domain admin with a selected organisation gets filtered results; everyone else
        /// receives the input unchanged. Example: an admin with organisation X selected and
        /// controllers from X and Y gets only the X controllers. A null list stays null through the
        /// null-conditional Where.
        /// </summary>
        public static IEnumerable<ControllerResponse> FilterByOrganization(IEnumerable<ControllerResponse> controllers, IApplicationService appService)
        {
            if (appService.IsDomainAdmin && appService.SelectedOrganizationId is Guid selectedOrgId)
            {
                return controllers?.Where(c => c.OrganizationId == selectedOrgId);
            }

            return controllers;
        }

        /// <summary>
        /// Gives this installation a stable client id. It is read from secure storage once per
        /// process, and when none is stored a new GUID is generated and saved so later launches
        /// send the same id. Any storage error is swallowed, leaving the header as far as it got:
        /// null, the stored value, or a new unsaved GUID.
        /// </summary>
        private async Task UpdateClientIdHeader()
        {
            try
            {
                if (CloudApiClient.ClientIdHeader == null)
                {
                    CloudApiClient.ClientIdHeader = await SecureStorage.GetAsync("MFA Client Id");

                    if (string.IsNullOrWhiteSpace(CloudApiClient.ClientIdHeader))
                    {
                        CloudApiClient.ClientIdHeader = Guid.NewGuid().ToString();
                        await SecureStorage.SetAsync("MFA Client Id", CloudApiClient.ClientIdHeader);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// The comparison against the current directory keeps the constructors in the build without
        /// ever running them at runtime.
        /// </summary>
        public static void FixCrashWhenRunInArabicOrOtherCalendars()
        {
            // https://stackoverflow.com/questions/31687082/including-arabic-calendar-in-xamarin-mono-packaging/36916693#36916693
            // Force call constructor for specified culture/calendar class to trigger initialization (Mono bug fix)
            if (Environment.CurrentDirectory == "_never_POSSIBLE_")
            {
                // Never executes. Just prevent compile-time optimisations
                new System.Globalization.ChineseLunisolarCalendar();
                new System.Globalization.HebrewCalendar();
                new System.Globalization.HijriCalendar();
                new System.Globalization.JapaneseCalendar();
                new System.Globalization.JapaneseLunisolarCalendar();
                new System.Globalization.KoreanCalendar();
                new System.Globalization.KoreanLunisolarCalendar();
                new System.Globalization.PersianCalendar();
                new System.Globalization.TaiwanCalendar();
                new System.Globalization.TaiwanLunisolarCalendar();
                new System.Globalization.ThaiBuddhistCalendar();
                new System.Globalization.UmAlQuraCalendar();
            }
        }
    }
}
