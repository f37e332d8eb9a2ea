/*
 * Request bodies for customer accounts. Customer carries editable profile fields and role flags,
 * and CustomerRegistration carries what is needed to create an account.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class Customer
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Model validation treats the notification flag and the four admin flags as required.
        /// AllowManualTaskTrigger is not marked required.
        /// </summary>
        [Required] public bool ReceiveOfflineNotifications { get; set; }
        [Required] public bool IsDomainAdmin { get; set; }
        [Required] public bool IsOrganizationAdmin { get; set; }
        [Required] public bool IsReadOnlyAdmin { get; set; }
        [Required] public bool IsAccountAdmin { get; set; }
        public bool AllowManualTaskTrigger { get; set; }
    }

    public class CustomerRegistration
    {
        /// <summary>
        /// OrganizationId is nullable and unvalidated, so a registration may leave it out.
        /// </summary>
        public Guid? OrganizationId { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Email and password are the only registration fields marked required. Every flag defaults
        /// to false when it is left out.
        /// </summary>
        [Required] public string EmailAddress { get; set; }
        [Required] public string Password { get; set; }
        public bool ReceiveOfflineNotifications { get; set; }
        public bool IsDomainAdmin { get; set; }
        public bool IsOrganizationAdmin { get; set; }
        public bool IsReadOnlyAdmin { get; set; }
        public bool IsAccountAdmin { get; set; }
        public bool AllowManualTaskTrigger { get; set; }
    }
}
