/*
 * Carries second-factor requests. UsePhonePovider is true only when Provider, lowercased, equals
 * "phonecode", and false when Provider is null.
 */
namespace Elnorex.Models.Api.Security
{
    public class TwoFactorProviderRequest
    {
        public string UserName { get; set; }
    }

    public class TwoFactorRequest
    {
        public string UserName { get; set; }

        public string Provider { get; set; }

        public string Code { get; set; }

        public bool UsePhonePovider { get { return Provider?.ToLower() == "phonecode"; } }
    }
}
