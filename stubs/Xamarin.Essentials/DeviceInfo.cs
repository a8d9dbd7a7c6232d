// Stands in for Xamarin.Essentials' DeviceInfo and DevicePlatform, as the Android build does it (the served netstandard build answers Unknown).
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public struct DevicePlatform
    {
        private readonly string nombre;

        internal DevicePlatform(string nombre)
        {
            this.nombre = nombre;
        }

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.nombre == b.nombre;

        public static bool operator !=(DevicePlatform a, DevicePlatform b) => a.nombre != b.nombre;

        public override bool Equals(object obj) => obj is DevicePlatform otra && otra == this;

        public override int GetHashCode() => nombre?.GetHashCode() ?? 0;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// The platform Xamarin.Forms runs on (Device.RuntimePlatform, e.g. "Android").
        /// </summary>
        public static DevicePlatform Platform => new DevicePlatform(Device.RuntimePlatform);
    }
}
