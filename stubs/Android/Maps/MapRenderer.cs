// Stands in for Xamarin.Forms.Maps' Android renderer (Xamarin.Forms.Maps.Android.dll) and the Google
// Maps marker types it hands on: only what an app's own map renderer calls. Nothing draws the map; the
// phone asks the renderer for each pin's marker.
using Android.Gms.Maps.Model;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : IRegisterable
    {
        public MapRenderer(global::Android.Content.Context context)
        {
        }

        /// <summary>The marker options the map adds for a pin; an app's renderer overrides this to
        /// give its own icon.</summary>
        protected virtual MarkerOptions CreateMarker(Pin pin) => new MarkerOptions();

        /// <summary>The marker the map shows for the pin.</summary>
        public MarkerOptions MarkerFor(Pin pin) => CreateMarker(pin);
    }
}

namespace Android.Gms.Maps.Model
{
    public class MarkerOptions : Java.Lang.Object
    {
        /// <summary>The marker's picture; null for the default marker.</summary>
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Android.Graphics.Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor(image);
    }
}
