// Stands in for Xamarin.Essentials.SecureStorage: each value is kept in a file of its own (named after its key)
// under the user's local app-data folder, so it outlives the app's run as it does on the phone.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object _lock = new object();

        public static Task<string> GetAsync(string key)
        {
            var file = pathOf(key);
            lock (_lock)
            {
                return Task.FromResult(File.Exists(file) ? File.ReadAllText(file) : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var file = pathOf(key);
            lock (_lock)
            {
                File.WriteAllText(file, value);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var file = pathOf(key);
            lock (_lock)
            {
                if (!File.Exists(file))
                {
                    return false;
                }
                File.Delete(file);
                return true;
            }
        }

        static string pathOf(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return Path.Combine(AppFolder.Get("secure-storage"), Uri.EscapeDataString(key));
        }
    }
}
