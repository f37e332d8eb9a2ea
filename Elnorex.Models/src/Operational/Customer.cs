/*
 * Represents a customer account with profile fields, admin role flags, and links to containers,
 * organization, notifications and sessions. MFAProvider is handled as a bit set: AddMFAProvider
 * and RemoveMFAProvider set and clear bits, and HasMFAProvider and HasMFAEnabled test them.
 * CleanValidMultiFactorAuthSessions filters the session collection down to undeleted, unexpired
 * entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class Customer : Entity
    {
        [Display(Name = "Customer Name")]
        public string FullName
        {
            // A null name concatenates as an empty string, so a missing first name gives a leading
            // space, and two missing names give a single space.
            get { return FirstName + " " + LastName; }
        }

        /// <summary>
        /// ProductRegistrationAuthCodes is not set here and stays null on a new customer; the other
        /// six collections start empty.
        /// </summary>
        public Customer()
        {
            Containers = new List<Container>();
            CreatedEntityUpdates = new List<EntityUpdate>();
            NestAccessTokens = new List<NestAccessToken>();
            ControllerGroups = new List<ControllerGroup>();
            Notifications = new List<CustomerNotification>();
            MultiFactorAuthSessions = new List<MultiFactorAuthSession>();
        }

        public Guid UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string PhoneNumber { get; set; }
        public bool ReceiveOfflineNotifications { get; set; }
        public int? OrganizationId { get; set; }
        public bool IsDomainAdmin { get; set; }
        [Display(Name = "IsCustomerAdmin")]
        public bool IsOrganizationAdmin { get; set; }
        public bool IsReadOnlyAdmin { get; set; }
        [Display(Name = "Manage Users & Subscription")]
        public bool IsAccountAdmin { get; set; }
        public bool AllowManualTaskTrigger { get; set; }
        public MFAProvider MFAProvider { get; set; }
        public virtual ICollection<Container> Containers { get; set; }
        public virtual ICollection<ControllerGroup> ControllerGroups { get; set; }
        public virtual ICollection<EntityUpdate> CreatedEntityUpdates { get; set; }
        [Display(Name = "Customer")]
        public virtual Organization Organization { get; set; }
        public virtual ICollection<NestAccessToken> NestAccessTokens { get; set; }
        public virtual ICollection<CustomerNotification> Notifications { get; set; }
        public virtual ICollection<ProductRegistrationAuthCode> ProductRegistrationAuthCodes { get; set; }
        public virtual ICollection<MultiFactorAuthSession> MultiFactorAuthSessions { get; set; }

        /// <summary>
        /// This will create a collection of MFA/2FA sessions that are valid, i.e.
        /// not deleted and not yet expired.
        /// This is useful for counting/enumerating valid MFA devices that can
        /// currently be used by the customer.
        /// </summary>
        /// <returns>Collection of valid MFA sessions</returns>
        /// <see cref="MultiFactorAuthSession"/>
        public virtual IEnumerable<MultiFactorAuthSession> CleanValidMultiFactorAuthSessions()
        {
            // The query is lazy: DateTime.UtcNow is read for each session every time the result is
            // enumerated, not once at the call, so two enumerations can differ. A session that
            // expires exactly now is excluded.
            return MultiFactorAuthSessions.
            Where(x =>
                !x.DeleteTimestamp.HasValue &&
                x.ExpireDateTimeUtc > DateTime.UtcNow);
        }

        public void AddMFAProvider(MFAProvider provider)
        {
            // The OR keeps the providers already set, so adding one that is already present
            // changes nothing.
            MFAProvider |= provider;
        }

        public void RemoveMFAProvider(MFAProvider provider)
        {
            // Clears only the given bits. For example, value 3 with provider 2 gives 3 & ~2 = 1.
            // Removing an absent provider changes nothing.
            MFAProvider &= ~provider;
        }

        public bool HasMFAEnabled
        {
            get
            {
                // True when any provider bit is set, because the underlying number is then above
                // zero.
                return MFAProvider > 0;
            }
        }

        public bool HasMFAProvider(MFAProvider provider)
        {
            // True only if every bit of the argument is set, so a combined argument needs all of
            // its providers. An argument with no bits set returns true.
            return (MFAProvider & provider) == provider;
        }
    }
}
