/*
 * Plain data row for one script rule in a rule group: its time window, day/night option, days of
 * week, active flag, display name, blob path and optional update time.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class RuleScriptSql
    {
        public int Id { get; set; }

        public Guid Guid { get; set; }

        public Guid RuleGroupId { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public DayNightOption DayNightOption { get; set; }

        /// <summary>
        /// Qualified because both System and Elnorex.Models.Operational are imported, and the short
        /// name DayOfWeek is used in both namespaces.
        /// </summary>
        public Operational.DayOfWeek DaysOfWeek { get; set; }

        public bool IsActive { get; set; }

        public string DisplayName { get; set; }

        public string BlobPath { get; set; }

        public DateTime? UpdateTimestamp { get; set; }

    }
}
