/*
 * Base of the operational entities that the API exposes: an int key, a Guid the API shows instead of it,
 * create/update/delete stamps (a set DeleteTimestamp marks the row deleted) and the address that deleted it.
 */
using System;

namespace Elnorex.Models.Operational
{
    public abstract class ApiEntity : IEntity<int>
    {
        public int Id { get; set; }

        public Guid Guid { get; set; }

        public DateTime CreateTimestamp { get; set; }

        public DateTime? UpdateTimestamp { get; set; }

        public DateTime? DeleteTimestamp { get; set; }

        public string DeleteIpAddress { get; set; }
    }
}
