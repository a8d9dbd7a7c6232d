// Stands in for SkiaSharp.Views.Forms (not served here); only the colour conversion the app uses.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        /// <summary>
        /// The same colour as a SkiaSharp colour (channels from 0..1 to 0..255).
        /// </summary>
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor(
                (byte)(color.R * 255),
                (byte)(color.G * 255),
                (byte)(color.B * 255),
                (byte)(color.A * 255));
        }
    }
}
