/*
 * Common input for IO queries: the entities to read and their type, an optional organization id
 * held as a string, and a RollUp integer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class BaseIORequest
    {
        [Required(ErrorMessage = "EntityType is Required")]
        public IEnumerable<Guid> EntityIds { get; set; }

        [Required(ErrorMessage = "EntityType is Required")]
        public EntityTypeEnum EntityType { get; set; }

        public string OrganizationId { get; set; }

        public int RollUp { get; set; }

    }
}
