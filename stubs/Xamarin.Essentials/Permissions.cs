// Stands in for Xamarin.Essentials.Permissions and PermissionStatus: on this machine nothing guards the location,
// camera or radio, so every permission answers Granted, both when checked and when requested.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// This enum lacks the Disabled and Restricted values of Xamarin.Essentials' PermissionStatus.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            /// <summary>
            /// No prompt is shown and nothing waits on the user, unlike the real request, which
            /// asks on the phone.
            /// </summary>
            public override Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePlatformPermission
        {
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }

        public class LocationAlways : BasePlatformPermission
        {
        }
    }
}
