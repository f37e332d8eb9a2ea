/*
 * Property names match the JSON fields of an OAuth 2.0 token response.
 */
namespace Elnorex.Services.CloudApi.Models
{
    public class Token
    {

        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }

    }
}
