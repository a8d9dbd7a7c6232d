// Stands in for Xamarin.Forms.Maps' Pin and PinType (the maps package is not served here).
using System;

namespace Xamarin.Forms.Maps
{
    public enum PinType
    {
        Place
    }

    /// <summary>
    /// A marker on a <see cref="Map"/>.
    /// </summary>
    public class Pin : Element
    {
        public string Label { get; set; }

        public Position Position { get; set; }

        public PinType Type { get; set; }

        public event EventHandler MarkerClicked;

        /// <summary>
        /// The device calls this when the person taps the pin on the map.
        /// </summary>
        public void SendMarkerClick()
        {
            MarkerClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
