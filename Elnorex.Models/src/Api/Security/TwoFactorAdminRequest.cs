/*
 * Holds an admin request that turns MFA on or off for an organization, and a request that deletes
 * one customer's session by its key.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api.Security
{
    public class TwoFactorAdminRequest
    {
        [Required]
        public bool EnableMfa { get; set; }

        [Required]
        public Guid OrganizationId { get; set; }
    }

    public class DeleteSessionRequest
    {
        [Required]
        public Guid CustomerId { get; set; }

        [Required]
        public string SessionKey { get; set; }
    }
}
