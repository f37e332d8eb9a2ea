// Stands in for Xamarin.Essentials.FileSystem: the app's cache folder, under the user's local app-data folder.
using System;
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory => AppFolder.Get("cache");
    }

    // The app's own folder: <local app-data>/<name of the program that runs the app>/<part>, made on first use.
    internal static class AppFolder
    {
        internal static string Get(string part)
        {
            var app = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), app, part);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
