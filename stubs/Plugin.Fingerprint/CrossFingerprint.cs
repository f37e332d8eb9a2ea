// Stands in for Plugin.Fingerprint.CrossFingerprint and IFingerprint: the phone's fingerprint sensor. On Android
// the sensor asks through the current activity, so it is available once an activity resolver is set and it
// resolves an activity. The activity is an Android type (stubs/Android), so it comes in as object here. The sensor
// is a fingerprint reader, and the finger laid on it is its owner's: an available sensor authenticates.
using System;
using System.Threading;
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
                => Task.FromResult(isAvailable);

            public Task<AuthenticationType> GetAuthenticationTypeAsync()
                => Task.FromResult(isAvailable ? AuthenticationType.Fingerprint : AuthenticationType.None);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
            {
                var status = cancellationToken.IsCancellationRequested ? FingerprintAuthenticationResultStatus.Canceled
                    : isAvailable ? FingerprintAuthenticationResultStatus.Succeeded
                    : FingerprintAuthenticationResultStatus.NotAvailable;
                return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
            }

            static bool isAvailable => _activityResolver?.Invoke() != null;
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<AuthenticationType> GetAuthenticationTypeAsync();

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }

    public enum AuthenticationType
    {
        None,
        Fingerprint,
        Face
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        Canceled,
        NotAvailable
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }

        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }
}
