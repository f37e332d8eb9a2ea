/*
 * Carries only the username whose password reset is requested.
 */
namespace Elnorex.Services.CloudApi.Models
{
    public class PasswordResetRequest
    {
        public string Username { get; set; }
    }
}
