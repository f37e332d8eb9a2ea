/*
 * Login with the phone's fingerprint or face sensor (Plugin.Fingerprint). After each password login
 * the credentials are kept in secure storage; once the user has confirmed with the sensor and
 * enabled it, a later login replays them after the sensor has confirmed the user again.
 */
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// Guards a stored-credential login with the phone's fingerprint or face sensor through
    /// Plugin.Fingerprint. SaveCredentialsSecurely keeps the user name and password in
    /// SecureStorage. Enable sets a Preferences flag only when a sensor is available and both
    /// credentials are stored. LoginUsingBioAuthenticationCredentials passes the stored pair to the
    /// login service only while the flag, the sensor and the credentials are all present. Most
    /// methods check IsAvailable first, so a phone that loses its sensor reads as not enabled
    /// without the flag being cleared.
    /// </summary>
    public class BiometricService : IBiometricService
    {
        private const string EnabledKey = "BioAuthenticationEnabled";
        private const string UsernameKey = "BioAuthenticationUsername";
        private const string PasswordKey = "BioAuthenticationPassword";

        /// <summary>
        /// Asks the user to confirm with the sensor: null when there is no sensor to ask.
        /// </summary>
        public async Task<bool?> ConfirmBioAuthentication()
        {
            if (!await IsAvailable())
                return null;

            var result = await CrossFingerprint.Current.AuthenticateAsync(
                new AuthenticationRequestConfiguration("Log In", "Confirm it is you to log in."));

            // False when the user fails or cancels the check, so callers can tell that apart from
            // null.
            return result.Authenticated;
        }

        public async Task<bool> LoginUsingBioAuthenticationCredentials(ILoginService loginService)
        {
            // Without the flag, a sensor and both stored credentials, the login service is never
            // called and the result is false; otherwise its answer is returned as is.
            if (!await IsEnabled() || !await HasCredentialsStored())
                return false;

            var username = await SecureStorage.GetAsync(UsernameKey);
            var password = await SecureStorage.GetAsync(PasswordKey);

            return await loginService.Authenticate(username, password);
        }

        public async Task<bool> IsEnabled()
        {
            return Preferences.Get(EnabledKey, false) && await IsAvailable();
        }

        public Task<bool> Disable()
        {
            // Only the flag is cleared; the stored credentials stay, so Enable can succeed later
            // without a new password login.
            Preferences.Set(EnabledKey, false);
            return Task.FromResult(true);
        }

        public async Task<bool> Enable()
        {
            if (!await CanEnable())
                return false;

            Preferences.Set(EnabledKey, true);
            return true;
        }

        public async Task<BioAuthenticationType> SupportedAuthenticationType()
        {
            if (!await IsAvailable())
                return BioAuthenticationType.None;

            switch (await CrossFingerprint.Current.GetAuthenticationTypeAsync())
            {
                case AuthenticationType.Fingerprint:
                    return BioAuthenticationType.Fingerprint;
                case AuthenticationType.Face:
                    return BioAuthenticationType.Face;
                default:
                    // Any other type the plugin reports maps to None.
                    return BioAuthenticationType.None;
            }
        }

        public Task<bool> IsAvailable()
        {
            // Passing false counts only biometrics, not a fallback to the device passcode.
            return CrossFingerprint.Current.IsAvailableAsync(false);
        }

        public async Task<bool> CanEnable()
        {
            return await IsAvailable() && await HasCredentialsStored();
        }

        public async Task<bool> HasCredentialsStored()
        {
            return !string.IsNullOrEmpty(await SecureStorage.GetAsync(UsernameKey))
                   && !string.IsNullOrEmpty(await SecureStorage.GetAsync(PasswordKey));
        }

        public async Task<bool> SaveCredentialsSecurely(string username, string password)
        {
            // Empty input stores nothing and returns false; credentials saved earlier are kept.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return false;

            await SecureStorage.SetAsync(UsernameKey, username);
            await SecureStorage.SetAsync(PasswordKey, password);
            return true;
        }

        public async Task<string> GetMessage(BioFailureMessageType msgType)
        {
            // The face wording is used only when the sensor is a face sensor; the fingerprint
            // wording is used otherwise, even with no sensor.
            var type = await SupportedAuthenticationType() == BioAuthenticationType.Face ? "Face" : "Fingerprint";

            switch (msgType)
            {
                case BioFailureMessageType.AvailableButNotEnabled:
                    return $"{type} login is not enabled yet. Log in with your password, then enable it in Preferences.";
                case BioFailureMessageType.NotSetupOnDevice:
                    return "No fingerprint or face is set up on this device. Set one up in the device's settings first.";
                case BioFailureMessageType.SwitchLabel:
                    return $"Log in with {type}";
                case BioFailureMessageType.FailedToEnable:
                    return $"{type} login could not be enabled.";
                default:
                    return "Fingerprint or face login is not enabled on this device.";
            }
        }
    }
}
