/*
 * Gives an auth code's expiry and, when set, the registered controller and time. Both are
 * nullable.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ProductRegistrationAuthCodeStatus
    {
        public DateTime ExpirationTimestamp { get; set; }

        public Guid? RegisteredControllerId { get; set; }

        public DateTime? RegisteredTimestamp { get; set; }
    }
}
