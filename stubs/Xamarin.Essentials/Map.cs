// Stands in for Xamarin.Essentials' Map, Location, MapLaunchOptions and NavigationMode, as the Android build does it (the served netstandard build throws).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public enum NavigationMode
    {
        Driving
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    /// <summary>
    /// Opens the phone's map app at a place, through a geo: link given to <see cref="Launcher"/>.
    /// </summary>
    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            string lugar = string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.Latitude, location.Longitude);
            string nombre = string.IsNullOrEmpty(options.Name) ? "" : "(" + Uri.EscapeDataString(options.Name) + ")";
            return Launcher.OpenAsync(new Uri("geo:" + lugar + "?q=" + lugar + nombre));
        }
    }
}
