/*
 * Organization details for clients: required Id and Name, a partner flag, a crop steering toggle,
 * and feature settings given both as an integer and as a FeatureFlagBooleans object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class OrganizationResponse
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public string Name { get; set; }
        public bool IsPartnerOrganization { get; set; }

        public bool EnableCropSteering2 { get; set; }

        public int FeatureFlags { get; set; }

        public FeatureFlagBooleans FeatureFlagBooleans { get; set; }
    }
}
