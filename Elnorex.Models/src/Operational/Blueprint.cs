/*
 * Holds a timed plan of setpoint templates along with its lifecycle state and timestamps, and
 * derives durations, elapsed minutes and day numbers from them. Overlap checking runs in two
 * layers. The instance HasOverlap pulls the live setpoints of one category through
 * GetSetpointsByCategory, which drops soft-deleted entries, and tests each one against the static
 * interval HasOverlap. Activate and Close assign State directly without looking at the current
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class Blueprint : ApiEntity
    {
        /// <summary>
        /// Minutes in a 24-hour day (24 × 60); GetCurrentDay divides elapsed minutes by it.
        /// </summary>
        public const int MINUTEINDAY = 1440;

        public Blueprint()
        {
            this.SetPoints = new List<SetpointTemplate>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public int BlueprintMintues { get; set; }

        public DateTime? ReportingStartTimestamp { get; set; }

        public DateTime? StartTimestamp { get; set; }

        public DateTime? EndTimestamp { get; set; }

        /// <summary>
        /// There are three cases. With no timestamps the result is 0. With an end timestamp it is
        /// the whole minutes between start and end, truncated (08:00 to 10:30 gives 150). With only
        /// a start it is the largest RelativeEndMinute among all setpoints, soft-deleted ones
        /// included, or -1 when there are none.
        /// </summary>
        public int DurationMinutes
        {
            get
            {
                if (!StartTimestamp.HasValue && !EndTimestamp.HasValue)
                {
                    return 0;
                }

                if (EndTimestamp.HasValue)
                {
                    return (int)(EndTimestamp.Value.Subtract(this.StartTimestamp.Value)).TotalMinutes;
                }

                var max = -1;

                if (SetPoints != null && SetPoints.Any())
                {
                    max = SetPoints.Max(x => x.RelativeEndMinute);
                }

                return max;
            }
        }

        public BlueprintState State { get; set; }

        public bool IsTemplate { get; set; }

        public int OrganizationId { get; set; }

        public virtual Organization Organization { get; set; }

        public virtual ICollection<SetpointTemplate> SetPoints { get; set; }

        public int BlueprintTemplateId { get; set; }

        public virtual Blueprint BluePrintTemplate { get; set; }

        public int? RoomId { get; set; }

        public virtual Room Room { get; set; }

        public virtual ICollection<CropRunConfiguration> CropRunConfigurations { get; set; }

        public void Activate()
        {
            this.State = BlueprintState.Active;
        }

        public void Close()
        {
            this.State = BlueprintState.Archived;
        }

        /// <summary>
        /// Only Active and Closed produce a non-zero value; Archived and every other state fall to
        /// the default branch and return 0.
        /// </summary>
        public int GetCurrentMintues
        {
            get
            {
                switch (this.State)
                {
                    case BlueprintState.Active:

                        if (this.StartTimestamp.HasValue)
                        {
                            // Elapsed whole minutes since start, measured against UtcNow, so the
                            // result is only meaningful when StartTimestamp holds a UTC time.
                            return (int)(DateTime.UtcNow.Subtract(this.StartTimestamp.Value)).TotalMinutes;
                        }
                        else
                        {
                            return 0;
                        }

                    // A closed blueprint reports its stored BlueprintMintues instead of a live
                    // clock.
                    case BlueprintState.Closed:
                        return this.BlueprintMintues;

                    default:
                        return 0;
                }
            }
        }

        public int GetCurrentDay
        {
            get
            {
                var minute = this.GetCurrentMintues;

                if (minute == 0)
                {
                    return 0;
                }
                else
                {
                    // Integer division counts completed days only: 2000 minutes gives 2000 / 1440
                    // = 1, and anything under 1440 gives day 0.
                    return minute / MINUTEINDAY;
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty sequence when SetPoints is null or empty, so callers
        /// must check for null. The filter is deferred and runs again on every enumeration.
        /// </summary>
        public IEnumerable<SetpointTemplate> GetSetpointsByCategory(BlueprintCategory category)
        {
            if (this.SetPoints != null && this.SetPoints.Count() > 0)
            {
                return this.SetPoints.Where(x => x.Category == category && !x.DeleteTimestamp.HasValue);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// setpointId identifies the setpoint being edited. An overlap with the setpoint whose Guid
        /// equals it is ignored, so a setpoint never collides with itself. With no setpointId, any
        /// overlap counts.
        /// </summary>
        public bool HasOverlap(BlueprintCategory category, int relativeStartMinute, int relativeStopMinute,
            Guid? setpointId)
        {
            var setpoints = this.GetSetpointsByCategory(category);

            if (setpoints != null && setpoints.Count() > 0)
            {
                foreach (var setpoint in setpoints)
                {
                    var hasOverlap = HasOverlap(setpoint.RelativeStartMinute,
                        setpoint.RelativeEndMinute, relativeStartMinute, relativeStopMinute);

                    if (hasOverlap)
                    {
                        if (setpointId.HasValue && setpointId.Value != setpoint.Guid)
                        {
                            return true;
                        }
                        else if (!setpointId.HasValue)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counts every setpoint, including soft-deleted ones.
        /// </summary>
        public bool CanClone()
        {
            if (this.SetPoints.Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// relativeStart and relativeStop are the existing range; start and stop are the candidate.
        /// Ranges that touch only at an endpoint do not overlap. With an existing range of 60–120,
        /// the candidate 120–180 fails all four tests and returns false. The candidate 30–90 passes
        /// the second test because 90 lies in (60, 120].
        /// </summary>
        public static bool HasOverlap(int relativeStart, int relativeStop, int start, int stop)
        {
            // The candidate lies wholly inside the existing range.
            if (start >= relativeStart && stop <= relativeStop)
            {
                return true;
            }

            // The candidate ends inside the existing range.
            if (stop > relativeStart && stop <= relativeStop)
            {
                return true;
            }

            // The candidate starts inside the existing range.
            if (start >= relativeStart && start < relativeStop)
            {
                return true;
            }

            // The existing range lies strictly inside the candidate.
            if (relativeStart > start && relativeStop < stop)
            {
                return true;
            }

            return false;
        }
    }
}
