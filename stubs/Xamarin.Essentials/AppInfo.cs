// Stands in for Xamarin.Essentials.AppInfo: the version of the program that runs the app.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0";
    }
}
