/*
 * Stored schedule setpoint entry: a start/end time window with an intensity, optional fade values
 * and a transition type. It is attached to a room or a container through nullable foreign keys,
 * each with a matching navigation property.
 */
using Newtonsoft.Json;
using System;

namespace Elnorex.Models.Operational.Setpoint
{
    public class ScheduleSetPointEntry : ApiEntity
    {
        /// <summary>
        /// Both fade values are nullable, so an entry may set neither, one or both.
        /// </summary>
        public int? ThrottleFadeIn { get; set; }

        public int? ThrottleFadeOut { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public decimal Intensity { get; set; }

        public SetpointTransitionType Transition { get; set; }

        public int? RoomId { get; set; }         // if blueprint schedule
        public virtual Room Room { get; set; }   // if blueprint schedule

        public int? ContainerId { get; set; }         // if container schedule
        public virtual Container Container { get; set; }  // if container schedule
    }
}
