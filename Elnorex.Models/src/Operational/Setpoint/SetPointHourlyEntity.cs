/*
 * Hourly setpoint row: a time, a delta value with its unit and setpoint type, an ordinal, and a
 * required key to the owning setpoint entry.
 */
using System;

namespace Elnorex.Models.Operational.Setpoint
{
    public class SetPointHourlyEntity : ApiEntity
    {
        public SetPointHourlyEntity()
        {
        }

        public TimeSpan Hour { get; set; }

        public decimal DeltaValue { get; set; }

        public SetpointVariables SetpointType { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; set; }
        public int Ordinal { get; set; }

        /// <summary>
        /// Non-nullable, so every hourly row must reference a parent entry.
        /// </summary>
        public int SetpointEntityId { get; set; }
        public virtual SetPointEntry SetPointsEntries { get; set; }
    }
}
