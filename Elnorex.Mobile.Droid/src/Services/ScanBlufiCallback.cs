/*
 * Collects Bluetooth LE scan results as BlufiDevice entries in an observable collection. Single
 * and batched results both go through onLeScan. It adds each device on the UI thread unless one
 * with the same address is already present. Scan failures only reach the base class.
 */
using Android.Bluetooth.LE;
using Android.Runtime;
using Elnorex.Mobile.Droid.Services;
using Elnorex.Mobile.Services;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Elnorex.Mobile.Droid.Services
{
    class ScanBlufiCallback : ScanCallback
    {
        public ObservableCollection<IBlufiDevice> Devices { get; private set; }

        public ScanBlufiCallback()
        {
            this.Devices = new ObservableCollection<IBlufiDevice>();
        }

        public override void OnBatchScanResults(System.Collections.Generic.IList<ScanResult> results)
        {
            base.OnBatchScanResults(results);
            foreach (ScanResult item in results)
                this.onLeScan(item);
        }

        public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
        {
            base.OnScanResult(callbackType, result);
            this.onLeScan(result);
        }

        public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
        {
            base.OnScanFailed(errorCode);
        }

        private void onLeScan(ScanResult scanResult)
        {
            var deviceHolder = scanResult.Device;
            var device = new BlufiDevice(deviceHolder);

            Device.BeginInvokeOnMainThread(() =>
            {
                // The duplicate check and the add both run on the main thread, so results arriving
                // from scan threads cannot insert a duplicate between the check and the insert.
                if (!this.Devices.Any(d => d.Address == device.Address))
                    this.Devices.Add(device);
            });
        }
    }
}
