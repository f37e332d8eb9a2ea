/*
 * Records one setpoint value with its type, unit, ramp-up and ramp-down minutes and hourly delta
 * entries. Nullable keys let it attach to a Room, a Container or neither.
 */
using Elnorex.Models.Operational.Setpoint;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Elnorex.Models.Operational
{
    public class SetPointEntry : ApiEntity
    {
        public SetPointEntry()
        {
            // HourlyDeltas starts empty, so deltas can be added to a new entry without a null
            // check.
            this.HourlyDeltas = new List<SetPointHourlyEntity>();
        }

        public decimal Value { get; set; }

        public SetpointVariables SetpointType { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; set; }

        public int RampUpMinutes { get; set; }

        public int RampDownMinutes { get; set; }

        public virtual ICollection<SetPointHourlyEntity> HourlyDeltas { get; set; }

        public int? RoomId { get; set; }

        public virtual Room Room { get; set; }

        public int? ContainerId { get; set; }

        public virtual Container Container { get; set; }
    }
}
