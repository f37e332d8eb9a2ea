/*
 * Runs a QR-code scanner page that registers a scanned or typed serial number as a new module
 * under the selected controller or room. The constructor builds a RegisterModulesViewModel,
 * restricts the scanner to QR codes and routes both camera results and the overlay's manual-entry
 * command into registerModule. OnAppearing starts scanning and listens for the view model's
 * "CurrentControllerUpdated" message to flag success on the overlay, and OnDisappearing undoes
 * both. registerModule chooses the target device id, loads a one-entry list into the view model
 * and runs its register command, pausing analysis until that finishes.
 */
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanRegisterModulePage : ContentPage
    {
        private readonly IHapticFeedbackService _hapticFeedbackService;
        private readonly RegisterModulesViewModel _viewModel;
        private readonly IAlertHandler _alertHandler;

        public ScanRegisterModulePage(ModuleResponse linkToModule, ModulesViewModel modulesViewModel, IHapticFeedbackService hapticFeedbackService)
        {
            _alertHandler = new AlertHandler(this);
            _hapticFeedbackService = hapticFeedbackService;

            _viewModel = new RegisterModulesViewModel(
                linkToModule,
                modulesViewModel,
                App.ApplicationService,
                App.ModulesService,
                new PageFactory(Navigation), 
                _alertHandler,
                hapticFeedbackService);
            // registerModule clears and refills this list, so it must exist before the first scan.
            _viewModel.RegisterModuleViews = new List<RegisterModuleView>();

            Title = "Scan Module";
            Style = Styles.ContentPageStyle;

            InitializeComponent();

            ZXingScannerView.Options.PossibleFormats = new List<ZXing.BarcodeFormat>
            {
                ZXing.BarcodeFormat.QR_CODE // Only scan QR Codes as it supports a higher number of digits
            };
            ZXingScannerView.OnScanResult += zxingScannerView_OnScanResult;
            ZXingOverlay.ManualEntryCommand = new Command(zxingOverlay_OnManualEntry);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ZXingScannerView.IsScanning = true;
            // Paired with the Unsubscribe in OnDisappearing, so the overlay is only flagged while
            // this page is on screen.
            MessagingCenter.Subscribe<RegisterModulesViewModel>(this, "CurrentControllerUpdated", m => ZXingOverlay.RegistrationSucceeded = true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ZXingScannerView.IsScanning = false;
            MessagingCenter.Unsubscribe<RegisterModulesViewModel>(this, "CurrentControllerUpdated");
        }

        private async Task registerModule(string serialNumber, bool vibrate = false)
        {
            // Starts from the selected controller's DeviceId and may be replaced below; with no
            // selection both stay null.
            var selectedContainer = App.ApplicationService?.SelectedController;
            var deviceId = selectedContainer?.DeviceId;

            // When multiple controllers are present in a room, only scan for modules or secondary controller because we don't know which controller should be registered with the scanned QR to.
            // Without this check, scanning a QR code would always register it to the primary controller
            var deviceIds = selectedContainer?.GetDeviceIds();
            // When deviceIds is null or empty, the controller's own DeviceId is kept. When it
            // holds exactly one id, for example ["A1"], "A1" is used.
            if (deviceIds != null && deviceIds.Any())
            {
                if (deviceIds.Count() == 1)
                {
                    deviceId = deviceIds.First();
                }
                else
                {
                    // With several ids, the target is found among modules whose ProductType is
                    // neither of the two controller kinds.
                    var onlyModulesAndSecondaryControllers = selectedContainer?
                        .ControllerModules?
                        .Where(m => !m.ProductType.IsNorrorexController()
                               && !m.ProductType.IsTrolmasterController());
                    // For example, two ids plus one non-controller module give that module's
                    // serial number. Zero or several such modules lead to the alert.
                    if (onlyModulesAndSecondaryControllers != null && onlyModulesAndSecondaryControllers.Count() == 1)
                    {
                        deviceId = onlyModulesAndSecondaryControllers.First().SerialNumber;
                    }
                    else
                    {
                        // Returning here leaves the overlay and IsAnalyzing untouched, so scanning
                        // simply continues.
                        await _alertHandler.DisplayAlert("The mobile app does not support scanning a QR code when there are multiple controllers in the room");
                        return;
                    }
                }
            }

            // SN needs to be uppercase or else it fails to initialize
            serialNumber = serialNumber.ToUpper();

            // RegistrationSucceeded is reset so an earlier success is not shown. Only the
            // "CurrentControllerUpdated" handler sets it back to true.
            ZXingOverlay.TopText = $"Registering module {serialNumber}...";
            ZXingOverlay.RegistrationSucceeded = false;
            ZXingOverlay.IsRegistering = true;
            ZXingScannerView.IsAnalyzing = false; // Prevents repeatedly scanning and registering the same thing

            if (vibrate)
            {
                // Two 400 vibrations 100 ms apart. This happens only for camera scans, because the
                // manual-entry path leaves vibrate false.
                _hapticFeedbackService.Vibrate(400);
                await Task.Delay(100);
                _hapticFeedbackService.Vibrate(400);
            }

            // Only the serial number is known at this point, so the type is sent as Unknown.
            var newModule = new Elnorex.Models.Particle.NewModule()
            {
                t = Elnorex.Models.Operational.ModuleType.Unknown,
                sn = serialNumber
            };

            // Clearing first means the command registers only this serial, marked selected.
            _viewModel.RegisterModuleViews.Clear();
            _viewModel.RegisterModuleViews.Add(new RegisterModuleView()
            {
                DeviceId = deviceId,
                NewModule = newModule,
                IsSelected = true
            });

            // Awaited so the overlay reset and the re-enabled analysis below happen only after
            // registration completes.
            await _viewModel.RegisterModulesCommand.Execute();

            ZXingOverlay.TopText = "Scan a module QR code to register";
            ZXingOverlay.IsRegistering = false;
            ZXingScannerView.IsAnalyzing = true;
        }

        void zxingOverlay_OnManualEntry(object parameter)
        {
            // The command parameter is cast to string and posted to the main thread, since
            // registerModule changes overlay and scanner properties.
            Device.BeginInvokeOnMainThread(async () => await registerModule((string)parameter));
        }

        void zxingScannerView_OnScanResult(ZXing.Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Results that arrive while a registration is in progress are dropped, because
                // IsAnalyzing stays false until registerModule finishes.
                if (!ZXingScannerView.IsAnalyzing)
                {
                    return;
                }
                await registerModule(result.Text, true);
            });
        }
    }
}
