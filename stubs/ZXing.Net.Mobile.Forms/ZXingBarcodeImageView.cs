// Stands in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView (the Forms scanner package is not served here).
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A view showing a barcode of its value; the device shows the value.
    /// </summary>
    public class ZXingBarcodeImageView : View
    {
        public BarcodeFormat BarcodeFormat { get; set; }

        public EncodingOptions BarcodeOptions { get; set; }

        public string BarcodeValue { get; set; }
    }
}
