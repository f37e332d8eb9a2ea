/*
 * Takes a serial number from a scanned QR code or from manual entry, looks it up in the cloud
 * product inventory, and opens RegisterControllerPage with the result. Scanning runs only while
 * the page is shown. A scan result switches scanning off, so one code leads to one registration,
 * and EnableScanning switches it back on.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZXing;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using Page = Xamarin.Forms.Page;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.AccountSetup.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanRegisterControllerPage : ContentPage
    {
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IHapticFeedbackService _hapticFeedbackService;

        public ScanRegisterControllerPage(ICloudApiClient cloudApiClient, IHapticFeedbackService hapticFeedbackService = null)
        {
            _cloudApiClient = cloudApiClient;
            // With no service passed in, the app-wide haptic service is used.
            _hapticFeedbackService = hapticFeedbackService ?? App.HapticFeedbackService;

            Title = "Scan Controller";
            Style = Styles.ContentPageStyle;
            InitializeComponent();

            // Only QR codes are decoded, so other barcode types produce no scan result.
            ZXingScannerView.Options.PossibleFormats = new List<BarcodeFormat>
            {
                BarcodeFormat.QR_CODE
            };
            ZXingScannerView.OnScanResult += zxingScannerView_OnScanResult;

            ZXingOverlay.ManualEntryCommand = new Command(zxingOverlay_OnManualEntry);
        }

        public void EnableScanning()
        {
            ZXingScannerView.IsScanning = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ZXingScannerView.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ZXingScannerView.IsScanning = false;
        }

        private async Task registerController(string serialNumber, bool vibrate = false)
        {
            // Blank manual entry is ignored and no navigation happens.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return;
            }
            
            // Only scans vibrate: two 400 pulses with a 100 ms pause between them.
            if (vibrate)
            {
                _hapticFeedbackService.Vibrate(400);
                await Task.Delay(100);
                _hapticFeedbackService.Vibrate(400);
            }
            
            // Pass the SN to the API just in case our device serial number QR codes get updated to
            // contain more than just the SN when exposing in Engineering QR Codes page
            var productInfo = await _cloudApiClient.GetProductInventory(serialNumber);
            // If the inventory has no match, the text as entered or scanned is kept as the serial
            // number.
            if (productInfo != null)
            {
                serialNumber = productInfo.SerialNumber;
            }

            // Trim runs after any replacement, so both inventory and raw serials are trimmed.
            await Navigation.PushAsync(new RegisterControllerPage(serialNumber.Trim(), true, this));
        }

        private void zxingOverlay_OnManualEntry(object parameter)
        {
            // The overlay command may not run on the UI thread, so the lookup and navigation are
            // marshalled onto it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await registerController((string)parameter, false);
            });
        }

        private void zxingScannerView_OnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // IsScanning is rechecked on the main thread because further results can be queued
                // before scanning is switched off. Those later results are dropped here.
                if (!ZXingScannerView.IsScanning || string.IsNullOrWhiteSpace(result.Text))
                {
                    return;
                }
                ZXingScannerView.IsScanning = false;
                await registerController(result.Text, true);
            });
        }
    }
}
