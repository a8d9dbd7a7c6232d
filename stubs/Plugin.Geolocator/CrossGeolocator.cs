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
        private TaskCompletionSource<Position> siguienteFix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
        private Position position;

        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        public bool IsGeolocationAvailable { get; set; } = true;

        public bool IsGeolocationEnabled { get; set; } = true;

        /// <summary>
        /// The device's current fix, set by the device; null while it has none.
        /// </summary>
        public Position Position
        {
            get => position;
            set
            {
                position = value;
                if (value != null)
                {
                    siguienteFix.TrySetResult(value);
                }
                else if (siguienteFix.Task.IsCompleted)
                {
                    siguienteFix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }
        }

        /// <summary>
        /// The current fix; without one, waits for the device to get one until the timeout, and
        /// then throws <see cref="TimeoutException"/>.
        /// </summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (position != null)
            {
                return position;
            }

            Task<Position> fix = siguienteFix.Task;
            Task espera = Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
            if (await Task.WhenAny(fix, espera) != fix)
            {
                token?.ThrowIfCancellationRequested();
                throw new TimeoutException("No position before the timeout");
            }
            return await fix;
        }
    }
}
