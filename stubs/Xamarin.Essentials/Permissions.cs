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
    /// the device says otherwise), and a request for one not granted is put to the device.
    /// </summary>
    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        /// <summary>
        /// Status per permission type (e.g. typeof(Permissions.Camera)); a type not here is Granted.
        /// </summary>
        public static IDictionary<Type, PermissionStatus> Status { get; } = new Dictionary<Type, PermissionStatus>();

        /// <summary>
        /// The device asks the person for the permission and returns the answer; while null, a
        /// request leaves the status as it is.
        /// </summary>
        public static Func<Type, PermissionStatus> Prompt { get; set; }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission
        {
            return Task.FromResult(Estado(typeof(TPermission)));
        }

        /// <summary>
        /// As on Android: an explanation is due when the person has denied the permission before.
        /// </summary>
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission
        {
            return Estado(typeof(TPermission)) == PermissionStatus.Denied;
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission
        {
            Type tipo = typeof(TPermission);
            if (Estado(tipo) != PermissionStatus.Granted && Prompt != null)
            {
                Status[tipo] = Prompt(tipo);
            }
            return Task.FromResult(Estado(tipo));
        }

        private static PermissionStatus Estado(Type tipo)
        {
            return Status.TryGetValue(tipo, out PermissionStatus estado) ? estado : PermissionStatus.Granted;
        }
    }
}
