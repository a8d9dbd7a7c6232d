// Stands in for Plugin.Geolocator's CrossGeolocator (the geolocation plugin is not served here).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    /// <summary>
    /// The phone's GPS: answers with the fix the device gives it.
    /// </summary>
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => true;

        /// <summary>
        /// The device's fix, set by the device when it starts; null while it has none.
        /// </summary>
        public Position Position { get; set; }

        /// <summary>
        /// The fix; without one, the GPS searches until the timeout and then throws
        /// <see cref="TimeoutException"/>.
        /// </summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (Position == null)
            {
                await Task.Delay(timeout ?? Timeout.InfiniteTimeSpan);
                throw new TimeoutException("No position before the timeout");
            }
            return Position;
        }
    }
}
