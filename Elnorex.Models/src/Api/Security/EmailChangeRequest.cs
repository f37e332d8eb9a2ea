/*
 * Request and response models for changing a user's email or phone: a change request that can
 * enable MFA, a verify request carrying the code and provider, and a response whose Generate
 * presets the provider name.
 */
namespace Elnorex.Models.Api.Security
{
    public class EmailChangeRequest
    {
        public string EmailAddress { get; set; }

        public bool EnableMFA { get; set; }
    }

    public class EmailChangeVerifyRequest
    {
        public string EmailAddress { get; set; }

        public string Code { get; set; }

        public string Provider { get; set; }
    }

    public class EmailChangeResponse
    {
        /// <summary>
        /// Has no setter: the response succeeds exactly when Error is null or empty.
        /// </summary>
        public bool Succeeded { get { return string.IsNullOrEmpty(Error); } }

        public string Error { get; set; }

        public string EmailAddress { get; set; }

        public string Provider { get; set; }

        public bool EmailVerified { get; set; }

        public bool SentCode { get; set; }

        public static EmailChangeResponse Generate(string emailAddress)
        {
            // Error starts null, so the new response reads as Succeeded; EmailVerified and
            // SentCode start false.
            return new EmailChangeResponse
            {
                EmailAddress = emailAddress,
                Provider = "EmailCode"
            };
        }
    }

    public class PhoneChangeRequest
    {
        public string PhoneNumber { get; set; }

        public bool EnableMFA { get; set; }
    }

    public class PhoneChangeVerifyRequest
    {
        public string PhoneNumber { get; set; }

        public string Code { get; set; }

        public string Provider { get; set; }
    }

    public class PhoneChangeResponse
    {
        public bool Succeeded { get { return string.IsNullOrEmpty(Error); } }

        public string Error { get; set; }

        public string PhoneNumber { get; set; }

        public string Provider { get; set; }

        public bool SentCode { get; set; }

        public static PhoneChangeResponse Generate(string phoneNumber)
        {
            // "PhoneCode" lowercases to the "phonecode" that TwoFactorRequest.UsePhonePovider
            // checks for.
            return new PhoneChangeResponse
            {
                PhoneNumber = phoneNumber,
                Provider = "PhoneCode"
            };
        }
    }
}
