// Stands in for ZXing.Net.Mobile.Forms.ZXingScannerView (2.4 API) and ZXing.Mobile.MobileBarcodeScanningOptions:
// a camera view. Its camera is whoever hands it frames (CaptureFrame); while it scans and analyses, the served
// ZXing.Net decodes each frame in the formats of its options, and a code read is raised through OnScanResult.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        public Result CaptureFrame(LuminanceSource frame)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return null;
            }

            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = Options.PossibleFormats;
            var result = reader.Decode(frame);
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
            return result;
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}
