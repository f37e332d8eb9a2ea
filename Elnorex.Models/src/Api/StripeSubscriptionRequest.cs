/*
 * Subscription request body that names a method and a payment identifier, both required strings
 * with no format check here.
 */
using System.ComponentModel.DataAnnotations;

using Elnorex.Models.Operational;

using Newtonsoft.Json;

namespace Elnorex.Models.Api
{
    public class StripeSubscriptionRequest
    {
        [Required]
        public string Method { get; set; }

        [Required]
        public string PaymentId { get; set; }
    }
}
