/*
 * Carries a username, reset token and new password to complete a reset.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Services.CloudApi.Models
{
    public class PasswordReset
    {
        public string Username { get; set; }
        public string Token { get; set; }

        public string NewPassword { get; set; }
    }
}
