// Stands in for ZXing.Net.Mobile.Forms' ZXingScannerView (the Forms scanner package is not served here).
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The camera view that reads barcodes: the device's camera hands it what it reads.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        /// <summary>
        /// The device calls this when its camera reads a QR code with this text; nothing is raised
        /// while the view is not scanning.
        /// </summary>
        public void RaiseScanResult(string text)
        {
            if (!IsScanning)
            {
                return;
            }

            OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }
}
