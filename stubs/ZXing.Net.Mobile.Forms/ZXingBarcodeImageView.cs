// Stands in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView (the Forms scanner package is not served here).
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A view showing a barcode: its value is encoded with ZXing.Net into <see cref="Matrix"/>.
    /// </summary>
    public class ZXingBarcodeImageView : View
    {
        private BarcodeFormat barcodeFormat;
        private EncodingOptions barcodeOptions;
        private string barcodeValue;

        public BarcodeFormat BarcodeFormat
        {
            get => barcodeFormat;
            set { barcodeFormat = value; Codificar(); }
        }

        public EncodingOptions BarcodeOptions
        {
            get => barcodeOptions;
            set { barcodeOptions = value; Codificar(); }
        }

        public string BarcodeValue
        {
            get => barcodeValue;
            set { barcodeValue = value; Codificar(); }
        }

        /// <summary>
        /// The modules of the encoded barcode; null while there is no value to encode.
        /// </summary>
        public BitMatrix Matrix { get; private set; }

        private void Codificar()
        {
            // An empty value has nothing to draw.
            if (string.IsNullOrEmpty(barcodeValue))
            {
                Matrix = null;
                return;
            }

            var writer = new BarcodeWriterGeneric { Format = barcodeFormat };
            if (barcodeOptions != null)
            {
                writer.Options = barcodeOptions;
            }
            Matrix = writer.Encode(barcodeValue);
        }
    }
}
