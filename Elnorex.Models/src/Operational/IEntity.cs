/*
 * Contract giving an entity an identifier of type TId and a creation timestamp.
 */
using System;

namespace Elnorex.Models.Operational
{
    public interface IEntity<TId>
    {
        TId Id { get; set; }

        DateTime CreateTimestamp { get; set; }
    }
}
