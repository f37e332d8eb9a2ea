// Stands in for Plugin.Fingerprint.CrossFingerprint and IFingerprint: the phone's fingerprint sensor. On Android
// the sensor asks through the current activity, so it is available once an activity resolver is set and it
// resolves an activity. The activity is an Android type (stubs/Android), so it comes in as object here.
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        static Func<object> _activityResolver;

        public static IFingerprint Current { get; } = new Fingerprint();

        public static void SetCurrentActivityResolver(Func<object> activityResolver)
        {
            _activityResolver = activityResolver;
        }

        class Fingerprint : IFingerprint
        {
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
                => Task.FromResult(_activityResolver?.Invoke() != null);
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
    }
}
