/*
 * Names match the JSON fields of an OAuth 2.0 error response.
 */
namespace Elnorex.Services.CloudApi.Models
{
    public class TokenError
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }
}
