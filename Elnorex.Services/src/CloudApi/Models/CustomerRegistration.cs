/*
 * Carries the fields for registering a customer: organization Guid, name, company, email address
 * and password.
 */
using System;

namespace Elnorex.Services.CloudApi.Models
{
    public class CustomerRegistration
    {
        public Guid OrganizationId { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string Company { get; set; }

        public string EmailAddress { get; set; }
        public string Password { get; set; }
    }
}
