// Stands in for Xamarin.Essentials.Launcher: there is no browser or other app to hand an address to, so the
// address it was asked to open is written to the console.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            open(uri);
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out var address))
            {
                return Task.FromResult(false);
            }
            open(address);
            return Task.FromResult(true);
        }

        static void open(Uri uri)
        {
            Console.WriteLine($"Launcher: open {uri.AbsoluteUri}");
        }
    }
}
