// Stands in for ZXing.Net.Mobile.Forms' ZXingDefaultOverlay (the Forms scanner package is not served here).
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The layer over the camera view, showing a text above it.
    /// </summary>
    public class ZXingDefaultOverlay : ContentView
    {
        private readonly Label topLabel = new Label();

        public ZXingDefaultOverlay()
        {
            Content = topLabel;
        }

        public string TopText
        {
            get => topLabel.Text;
            set => topLabel.Text = value;
        }
    }
}
