/*
 * Describes a daily setpoint schedule with lights-on and lights-off times, setpoint entries and
 * program collections. It turns one setpoint entry into timed segments with values. IterateHourly
 * walks the entry's hourly deltas from LightsOn to LightsOff and yields HourlyValues, the plain
 * segment type defined alongside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational.SetpointPrograms;

namespace Elnorex.Models.Operational
{
    public class SetpointScheduleDaily : ApiEntity
    {
        /// <summary>
        /// Only these six collections are created; the four SetpointTemplate collections stay null
        /// until assigned.
        /// </summary>
        public SetpointScheduleDaily()
        {
            this.SetPoints = new List<SetPointEntry>();
            this.SensorTriggerPrograms = new List<SensorTriggerProgram>();
            this.SchedulePrograms = new List<ScheduleProgram>();
            this.TimerPrograms = new List<TimerProgram>();
            this.CropSteeringPrograms = new List<CropSteeringProgram>();
            this.AdvancedRulesPrograms = new List<AdvancedRulesProgram>();
        }

        /// <summary>
        /// Gets or sets the name of the setpoint template.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the government catagory of the setpoint.
        /// </summary>
        /// <value>The category.</value>
        public SetpointCategory Category { get; set; }

        /// <summary>
        /// Gets or sets the lights on.
        /// </summary>
        /// <value>The lights on.</value>
        public TimeSpan LightsOn { get; set; }

        /// <summary>
        /// Gets or sets the lights off.
        /// </summary>
        /// <value>The lights off.</value>
        public TimeSpan LightsOff { get; set; }

        public virtual ICollection<SetPointEntry> SetPoints { get; set; }

        public virtual ICollection<SensorTriggerProgram> SensorTriggerPrograms { get; set; }

        public virtual ICollection<ScheduleProgram> SchedulePrograms { get; set; }

        public virtual ICollection<TimerProgram> TimerPrograms { get; set; }

        public virtual ICollection<CropSteeringProgram> CropSteeringPrograms { get; set; }

        public virtual ICollection<AdvancedRulesProgram> AdvancedRulesPrograms { get; set; }

        public int? ContainerId { get; set; }

        public virtual Container Container { get; set; }

        public int? RoomId { get; set; }

        public virtual Room Room { get; set; }

        public int? OrganizationId { get; set; }

        public virtual Organization Organization { get; set; }

        public virtual ICollection<SetpointTemplate> EnvironmnetSetpointTemplates { get; set; }

        public virtual ICollection<SetpointTemplate> EnvironmnetNightSetpointTemplates { get; set; }

        public virtual ICollection<SetpointTemplate> LightingSetpointTemplates { get; set; }

        public virtual ICollection<SetpointTemplate> IrrigationSetpointTemplates { get; set; }

        /// <summary>
        /// A deferred iterator: nothing runs until enumeration, and properties are read at that
        /// moment. Each delta closes the segment before its hour, and its DeltaValue is added to
        /// the base Value for the following segment. The new delta replaces the previous one rather
        /// than accumulating. With LightsOn 06:00, LightsOff 18:00, Value 50 and deltas (10:00, +5)
        /// and (14:00, −3), the segments are 06:00–10:00 at 50, 10:00:01–14:00 at 55 and
        /// 14:00:01–18:00 at 47.
        /// </summary>
        public IEnumerable<HourlyValues> IterateHourly(SetpointVariables setpointVariable)
        {
            // Only the first entry for the variable is used; with no entry the sequence is empty.
            var entry = this.SetPoints.FirstOrDefault(x => x.SetpointType == setpointVariable);

            var start = this.LightsOn;
            var end = TimeSpan.Zero;

            decimal sub = 0;

            if (entry != null)
            {
                foreach (var metric in entry.HourlyDeltas)
                {
                    end = metric.Hour;

                    yield return new HourlyValues(start, end, entry.Value + sub);

                    sub = metric.DeltaValue;
                    // The next segment begins one second after the previous end, so adjacent
                    // segments never share an instant.
                    start = end.Add(new TimeSpan(0, 0, 1));
                }

                // The closing segment is always produced and ends at LightsOff. With no deltas
                // this gives a single LightsOn–LightsOff segment at the base Value.
                end = this.LightsOff;

                yield return new HourlyValues(start, end, entry.Value + sub);
            }
        }
    }

    public class HourlyValues
    {
        public HourlyValues(TimeSpan start, TimeSpan end, decimal throttleValue)
        {
            this.Start = start;
            this.End = end;
            this.ThrottleValue = throttleValue;
        }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        public decimal ThrottleValue { get; set; }

        /// <summary>
        /// IterateHourly never sets the fade values, so they stay null on the segments it yields.
        /// </summary>
        public int? ThrottleFadeIn { get; set; }

        public int? ThrottleFadeOut { get; set; }
    }
}
