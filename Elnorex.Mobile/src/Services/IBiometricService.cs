/*
 * A contract for biometric login: checking support and availability, enabling and disabling it,
 * storing credentials, logging in with them, and giving messages for each failure kind.
 */
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public enum BioAuthenticationType
    {
        None,
        Fingerprint,
        Face
    }

    public enum BioFailureMessageType
    {
        NotEnabled,
        AvailableButNotEnabled,
        NotSetupOnDevice,
        SwitchLabel,
        FailedToEnable
    }

    public interface IBiometricService
    {
        /// <summary>
        /// A nullable bool leaves room for a third outcome besides true and false.
        /// </summary>
        Task<bool?> ConfirmBioAuthentication();
        Task<bool> LoginUsingBioAuthenticationCredentials(ILoginService loginService);
        Task<bool> IsEnabled();
        Task<bool> Disable();
        Task<bool> Enable();
        Task<BioAuthenticationType> SupportedAuthenticationType();
        Task<bool> IsAvailable();
        Task<bool> CanEnable();
        Task<bool> HasCredentialsStored();
        Task<bool> SaveCredentialsSecurely(string username, string password);
        /// <summary>
        /// Returns the text for the given failure kind.
        /// </summary>
        Task<string> GetMessage(BioFailureMessageType msgType);
    }
}
