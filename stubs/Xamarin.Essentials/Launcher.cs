// Stands in for Xamarin.Essentials' Launcher, as the Android build does it (the served netstandard build throws).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens a link in another app of the phone: the link goes to the device.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// The device handles each opened link here (it tells the person which link opened).
        /// </summary>
        public static event Action<Uri> Opened;

        public static Task OpenAsync(Uri uri)
        {
            Opened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }
}
