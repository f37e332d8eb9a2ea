/*
 * Checks device permissions and asks the user for those not yet granted.
 */
using System.Threading.Tasks;
using Elnorex.Mobile.Resources;
using Xamarin.Essentials;

namespace Elnorex.Mobile.Services
{
    public static class PermissionsManager
    {
        public static async Task<bool> HasPermission<T>() where T : Permissions.BasePermission, new()
            => await Permissions.CheckStatusAsync<T>() == PermissionStatus.Granted;

        /// <summary>
        /// True when the permission is granted, asking the user first when it is not.
        /// </summary>
        public static async Task<bool> CheckAndRequestPermission<T>() where T : Permissions.BasePermission, new()
        {
            if (await HasPermission<T>())
                return true;

            return await Permissions.RequestAsync<T>() == PermissionStatus.Granted;
        }

        /// <summary>
        /// Asks for the camera when needed; if the user refuses, tells them so and returns true.
        /// </summary>
        public static async Task<bool> CameraPermissionDenied(IAlertHandler alertHandler)
        {
            if (await CheckAndRequestPermission<Permissions.Camera>())
                return false;

            await alertHandler.DisplayAlert(ErrorMessages.CameraPermissionNotGranted);
            return true;
        }
    }
}
