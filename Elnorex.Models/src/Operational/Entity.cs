/*
 * Base of the operational entities that only the service itself addresses: an int key, the create stamp and
 * a DeleteTimestamp that marks the row deleted.
 */
using System;

namespace Elnorex.Models.Operational
{
    public abstract class Entity : IEntity<int>
    {
        public int Id { get; set; }

        public DateTime CreateTimestamp { get; set; }

        public DateTime? DeleteTimestamp { get; set; }
    }
}
