/*
 * Registration data for making an organization a billing customer. Every member, including the
 * nested address, is marked required, so annotation validation rejects a body that leaves any of
 * them out.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;

namespace Elnorex.Models.Api
{
    public class StripeCustomerRegistration
    {
        [Required]
        public Guid OrganizationId { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Email { get; set; }

        [Required]
        public string Phone { get; set; }

        [Required]
        public string Contact { get; set; }

        [Required]
        public StripeAddress Address { get; set; }
    }
}
