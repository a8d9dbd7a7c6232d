// Stands in for Xamarin.Essentials' Permissions and PermissionStatus, as the Android build does it (the served netstandard build throws).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    /// <summary>
    /// The phone's permissions: what the person has allowed is kept per permission (Granted until
    /// the device says otherwise); a request answers with that.
    /// </summary>
    public static class Permissions
    {
        public class LocationWhenInUse
        {
        }

        public class Camera
        {
        }

        /// <summary>
        /// Status per permission type (e.g. typeof(Permissions.Camera)); a type not here is Granted.
        /// </summary>
        public static IDictionary<Type, PermissionStatus> Status { get; } = new Dictionary<Type, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
        {
            return Task.FromResult(Estado(typeof(TPermission)));
        }

        /// <summary>
        /// As on Android: an explanation is due when the person has denied the permission before.
        /// </summary>
        public static bool ShouldShowRationale<TPermission>()
        {
            return Estado(typeof(TPermission)) == PermissionStatus.Denied;
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
            return Task.FromResult(Estado(typeof(TPermission)));
        }

        private static PermissionStatus Estado(Type tipo)
        {
            return Status.TryGetValue(tipo, out PermissionStatus estado) ? estado : PermissionStatus.Granted;
        }
    }
}
