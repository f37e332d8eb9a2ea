/*
 * Billing view of an organization: Stripe ids, the next charge, price details, item counts, a card
 * summary, account-state flags and its OrganizationSubscription records. A separate permissions
 * type reports whether the organization may register controllers and third-party hardware.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class OrganizationSubscriptionResponse
    {
        public string StripeCustomerId { get; set; }
        public string StripeSubscriptionId { get; set; }
        public DateTime NextBillingDate { get; set; }
        public decimal NextBillingAmount { get; set; }
        /// <summary>
        /// Keys and values are both strings; their content is left to whoever fills the response.
        /// </summary>
        public IDictionary<string, string> PriceDetails { get; set; }
        public int NumControllers { get; set; }
        public int NumModules { get; set; }
        public int NumUsers { get; set; }
        public int NumIrrigationProbes { get; set; }
        public int NumEsm1Modules { get; set; }
        public int NumBacnetSensors { get; set; }
        public int NumPricingPoints { get; set; }
        public string PaymentType { get; set; }
        public string CardType { get; set; }
        public string CardLast4 { get; set; }
        public string CardExpiry { get; set; }
        public bool CardActionRequired { get; set; }
        public bool IsLockedOut { get; set; }
        public bool AllowsCancellation { get; set; }
        public bool SubscriptionCancelled { get; set; }
        public System.Collections.Generic.ICollection<OrganizationSubscription> Subscriptions { get; set; }
    }

    public class OrganizationSubscriptionPermissionsResponse
    {
        /// <summary>
        /// Properties have private setters, so values can only be set here. The third-party flag
        /// comes before the controller flag in the parameter list, so positional boolean arguments
        /// must follow that order.
        /// </summary>
        public OrganizationSubscriptionPermissionsResponse(Guid id, string name, bool canRegister3rdParty, bool canRegisterControllers)
        {
            OrganizationId = id;
            OrganizationName = name;
            CanRegisterControllers = canRegisterControllers;
            CanRegisterThirdPartyHardware = canRegister3rdParty;
        }

        public Guid OrganizationId { get; private set; }
        public string OrganizationName { get; private set; }

        public bool CanRegisterThirdPartyHardware { get; private set; }
        public bool CanRegisterControllers { get; private set; }
    }
}
