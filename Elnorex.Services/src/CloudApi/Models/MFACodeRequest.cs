/*
 * Names the user and provider for requesting a multi-factor code.
 */
namespace Elnorex.Services.CloudApi.Models
{
    public class MFACodeRequest
    {
        public string UserName { get; set; }
        public string Provider { get; set; }
    }
}
