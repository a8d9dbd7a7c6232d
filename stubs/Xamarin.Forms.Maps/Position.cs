// Stands in for Xamarin.Forms.Maps' Position, Distance and MapSpan (the maps package is not served here).
namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A point on the Earth, in degrees.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    /// <summary>
    /// How far a region reaches around its centre. Nothing here draws the map, so only the
    /// centre of a region is kept.
    /// </summary>
    public struct Distance
    {
        public static Distance FromKilometers(double kilometers)
        {
            return new Distance();
        }
    }

    /// <summary>
    /// A region of the map, kept by its centre.
    /// </summary>
    public class MapSpan
    {
        private MapSpan(Position center)
        {
            Center = center;
        }

        public Position Center { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center);
        }
    }
}
