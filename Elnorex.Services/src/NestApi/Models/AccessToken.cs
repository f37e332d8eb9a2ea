/*
 * Token string and lifetime returned when an authorization code is exchanged.
 */
namespace Elnorex.Services.NestApi.Models
{
    public class AccessToken
    {
        public AccessToken()
        {
        }

        public string access_token { get; set; }
        public int expires_in { get; set; }
    }
}
