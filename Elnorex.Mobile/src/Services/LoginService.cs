/*
 * Logs the user in to the cloud service: a password grant at /token gives the access token, which
 * the application service keeps and hands to the cloud client and SignalR. A stored token is valid
 * while the cloud answers /api/IsAuthorized with true.
 */
using System.Threading.Tasks;
using Elnorex.Services.CloudApi;

namespace Elnorex.Mobile.Services
{
    public class LoginService : ILoginService
    {
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IApplicationService _applicationService;

        public LoginService(ICloudApiClient cloudApiClient, IApplicationService applicationService)
        {
            _cloudApiClient = cloudApiClient;
            _applicationService = applicationService;
        }

        public async Task<bool> Authenticate(string username, string password)
        {
            var token = await _cloudApiClient.GetToken(username, password);
            if (string.IsNullOrEmpty(token?.access_token))
                return false;

            await _applicationService.SetApiAccessToken(token.access_token);
            _applicationService.EmailAddress = username;

            return true;
        }

        public async Task<bool> TokenExists()
        {
            return !string.IsNullOrEmpty(await _applicationService.GetApiAccessToken());
        }

        public async Task<bool> IsTokenValid()
        {
            var token = await _applicationService.GetApiAccessToken();
            if (string.IsNullOrEmpty(token))
                return false;

            _cloudApiClient.AccessToken = token;
            var answer = await _cloudApiClient.GetIsAuthorized(false);

            return bool.TryParse(answer, out var isAuthorized) && isAuthorized;
        }
    }
}
