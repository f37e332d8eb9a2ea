/*
 * A flat record of a customer's profile and role flags with no behaviour. Domain and Organization
 * are plain text, and ControllerQty and NoOfPts are counts set by whoever fills it.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class CustomerDetails
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string UserName { get; set; }
        public string PhoneNumber { get; set; }
        public string Domain { get; set; }
        public bool IsDomainAdmin { get; set; }
        public string Organization { get; set; }
        public bool IsOrganizationAdmin { get; set; }
        public bool IsReadOnlyAdmin { get; set; }
        public bool IsAccountAdmin { get; set; }
        public bool ReceiveOfflineNotifications { get; set; }
        public int ControllerQty { get; set; }
        public int NoOfPts { get; set; }
        public DateTime CreateTimestamp { get; set; }
        /// <summary>
        /// Nullable, unlike CreateTimestamp; nothing here reads it.
        /// </summary>
        public DateTime? DeleteTimestamp { get; set; }
    }
}
