// Stands in for Xamarin.Essentials.DeviceInfo: 001 names it in an alias (ScanRegisterControllerPage) and calls
// none of its members.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
    }
}
