/*
 * Base of high-volume rows that are written once and not soft-deleted; like the other such rows
 * (DataPointLong, DeviceStateLong, ControllerEvent) they have a long key.
 */
using System;

namespace Elnorex.Models.Operational
{
    public abstract class TransactionalEntity : IEntity<long>
    {
        public long Id { get; set; }

        public DateTime CreateTimestamp { get; set; }
    }
}
