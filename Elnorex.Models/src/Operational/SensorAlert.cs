/*
 * Defines a threshold alert on one sensor, tied to a rule group and holding notification settings
 * and links to activations, setpoints and an optional crop steering program. IsAlertLive is the
 * entry point: it first requires AlertIsActive, then uses DayNightOption to choose which time
 * window applies, checks the given time against it with WithinTimspan, and only inside that window
 * asks HasExceededThreshold to compare the live value. AlertIsActive and so IsAlertLive read
 * RuleGroup, which must be loaded.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    public class SensorAlert : ApiEntity
    {
        public SensorAlert() {
            EmailGroupAssignments = new List<EmailGroupAssignment>();
        }
        public int RuleGroupId { get; set; }
        public int SensorId { get; set; }
        public DayNightOption DayNightOption { get; set; }
        public ComparisonType ComparisonType { get; set; }
        public decimal Threshold { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public string EmailAddresses { get; set; }
        public bool SendPushNotifications { get; set; }
        public DateTime? LastNotifiedTimestamp { get; set; }
        public bool IsActive { get; set; }
        public decimal? LastResolvedValue { get; set; }
        public DateTime? LastResolvedTimestamp { get; set; }
        public int? CropSteeringProgramId { get; set; }
        public virtual ICollection<PushNotification> PushNotifications { get; set; }
        public virtual RuleGroup RuleGroup { get; set; }
        public virtual Sensor Sensor { get; set; }
        public virtual ICollection<EmailGroupAssignment> EmailGroupAssignments { get; set; }
        public virtual ICollection<SensorAlertActivation> SensorAlertActivations { get; set; }
        public virtual ICollection<SensorAlertSetpoint> Setpoints { get; set; }
        public virtual CropSteeringProgram CropSteeringProgram { get; set; }

        /// <summary>
        /// The alert is live only if it and its rule group are both active and neither has been
        /// deleted.
        /// </summary>
        public bool AlertIsActive()
        {
            if (!IsActive) return false;
            if (this.DeleteTimestamp != null) return false;
            if (!this.RuleGroup.IsActive) return false;
            if (this.RuleGroup.DeleteTimestamp != null) return false;
            return true;
        }

        public bool IsAlertLive(TimeSpan dayStart, TimeSpan dayEnd, decimal liveValue, DateTime? dateTime = null)
        {
            if (!this.AlertIsActive()) return false;
            // With no dateTime passed, the current UTC time is used, so the comparison uses the
            // UTC time of day.
            DateTime localDateTime = dateTime != null ? dateTime.GetValueOrDefault() : DateTime.UtcNow;
            switch (this.DayNightOption)
            {
                case DayNightOption.TwentyFourHours:
                    return HasExceededThreshold(liveValue);
                case DayNightOption.DayOnly:
                    if (WithinTimspan(dayStart, dayEnd, localDateTime)) {
                        return HasExceededThreshold(liveValue);
                    };
                    break;
                // Night is everything outside the day window: with day 06:00 to 18:00, a reading
                // at 20:00 falls outside the window and is then compared with the threshold.
                case DayNightOption.NightOnly:
                    if (!WithinTimspan(dayStart, dayEnd, localDateTime))
                    {
                        return HasExceededThreshold(liveValue);
                    };
                    break;
                // The alert's own StartTime and EndTime replace the day window; a null StartTime
                // makes WithinTimspan return false, so the alert never fires.
                case DayNightOption.CustomTime:
                    if (WithinTimspan(this.StartTime, this.EndTime, localDateTime))
                    {
                        return HasExceededThreshold(liveValue);
                    };
                    break;
            }

            return false;
        }

        /// <summary>
        /// Only two comparisons are handled and any other ComparisonType returns false. With
        /// Threshold 30 and a live value of 30, IsGreaterThanOrEqualTo gives true and IsLessThan
        /// gives false.
        /// </summary>
        public bool HasExceededThreshold(decimal liveValue)
        {
            switch (this.ComparisonType)
            {
                case ComparisonType.IsGreaterThanOrEqualTo:
                    return liveValue >= this.Threshold;
                case ComparisonType.IsLessThan:
                    return liveValue < this.Threshold;
            }
            return false;

        }

        public bool WithinTimspan(TimeSpan? start, TimeSpan? end, DateTime dateTime)
        {
            if (start != null && end != null)
            {
                // Both ends are inclusive. When start is after end the window wraps past midnight:
                // 22:00 to 06:00 matches 23:30 and 05:00 but not 12:00.
                return start <= end
                    ? (dateTime.TimeOfDay >= start && dateTime.TimeOfDay <= end)
                    : (dateTime.TimeOfDay >= start || dateTime.TimeOfDay <= end);
            } else if (start != null && end == null)
            {
                // With only a start, the window runs from start to the end of the day.
                return dateTime.TimeOfDay >= start;
            } else if (start == null && end != null)
            {
                return false;
            }
            return false;
        }
    }
}
