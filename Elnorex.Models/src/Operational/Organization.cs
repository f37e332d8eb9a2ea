using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A grower's organization: its users, its billing (Stripe) identifiers and the features it has.
    /// </summary>
    public class Organization : ApiEntity
    {
        /// <summary>
        /// The Guid of the product maker's own organization. Its users are staff, so they do not see each other's
        /// controllers as shared controllers (see Container.GetSharedControllers).
        /// </summary>
        public static readonly Guid ElnorexGuid = new Guid("06780b98-1930-419f-b62e-18d7bc271d64");

        public Organization()
        {
            Customers = new List<Customer>();
        }

        public string Name { get; set; }

        public bool IsPartnerOrganization { get; set; }

        public bool InsidersAccess { get; set; }

        public bool EnableCropSteering2 { get; set; }

        public DataResolution DataResolution { get; set; }

        public string StripeCustomerId { get; set; }

        public string StripeProductId { get; set; }

        public string StripeSubscriptionId { get; set; }

        public virtual Domain Domain { get; set; }

        public virtual ICollection<Customer> Customers { get; set; }
    }
}
