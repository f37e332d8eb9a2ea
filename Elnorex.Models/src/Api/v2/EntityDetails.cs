/*
 * Pairs an entity's Guid with its name; the parameterless constructor leaves both at their
 * defaults.
 */
using System;

namespace Elnorex.Models.Api.v2
{
    public class EntityDetails
    {
        public EntityDetails()
        {
        }

        public EntityDetails(Guid id, string name)
        {
            EntityId = id;
            Name = name;
        }
        public Guid EntityId { get; set; }
        public string Name { get; set; }
    }

}
