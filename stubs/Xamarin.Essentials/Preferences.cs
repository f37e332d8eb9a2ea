// Stands in for Xamarin.Essentials.Preferences: each value is kept as text in a file of its own (named after its
// key) under the user's local app-data folder, so the app's settings outlive its run as they do on the phone.
using System;
using System.Globalization;
using System.IO;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object _lock = new object();

        public static string Get(string key, string defaultValue) => read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(read(key), out var value) ? value : defaultValue;

        public static int Get(string key, int defaultValue)
            => int.TryParse(read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }
            write(key, value);
        }

        public static void Set(string key, bool value) => write(key, value.ToString());

        public static void Set(string key, int value) => write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Remove(string key)
        {
            var file = pathOf(key);
            lock (_lock)
            {
                File.Delete(file);
            }
        }

        static string read(string key)
        {
            var file = pathOf(key);
            lock (_lock)
            {
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }
        }

        static void write(string key, string value)
        {
            var file = pathOf(key);
            lock (_lock)
            {
                File.WriteAllText(file, value);
            }
        }

        static string pathOf(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return Path.Combine(AppFolder.Get("preferences"), Uri.EscapeDataString(key));
        }
    }
}
