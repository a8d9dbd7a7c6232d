/*
 * Replaces the icon of every pin on a SuperMarkerMap with a bitmap decoded from the bytes its
 * SuperMarkerPin returns, keeping the other marker options the base renderer builds.
 */
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;

[assembly: ExportRenderer(typeof(SuperMarkerMap), typeof(SuperMarkerMapRenderer))]
namespace Pegasus.Griffin.Droid
{
    /// <summary>
    /// Shows each car park's pin with the marker its SuperMarkerPin draws.
    /// </summary>
    public class SuperMarkerMapRenderer : MapRenderer
    {
        public SuperMarkerMapRenderer(Context context) : base(context)
        {
        }

        protected override MarkerOptions CreateMarker(Pin pin)
        {
            // Every pin on this map must be a SuperMarkerPin, because a plain Pin makes this cast
            // throw.
            var imagen = ((SuperMarkerPin)pin).GetImage();
            // The whole byte array is decoded from offset 0.
            return base.CreateMarker(pin).SetIcon(BitmapDescriptorFactory.FromBitmap(BitmapFactory.DecodeByteArray(imagen, 0, imagen.Length)));
        }
    }
}
