// Stands in for Plugin.Geolocator's Position (the geolocation plugin is not served here).
namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// A GPS fix, in degrees.
    /// </summary>
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
