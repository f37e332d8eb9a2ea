/*
 * Describes a scripted rule inside a rule group, with an active flag, a day and time window, a
 * blob path, and named properties that start as an empty list. IsRuleActive counts the rule as
 * running only when the rule and its parent group are both active and neither is soft-deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class RuleScript : ApiEntity
    {
        public RuleScript()
        {
            RuleScriptProperties = new List<RuleScriptProperty>();
        }

        public int RuleGroupId { get; set; }
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }
        public DayNightOption DayNightOption { get; set; }
        public DayOfWeek DaysOfWeek { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string BlobPath { get; set; }

        public virtual RuleGroup RuleGroup { get; set; }
        public virtual ICollection<RuleScriptProperty> RuleScriptProperties { get; set; }
        /// <summary>
        /// Dereferences RuleGroup without a null check, so the parent group must be loaded before
        /// this is called.
        /// </summary>
        public bool IsRuleActive()
        {
            if (IsActive && !DeleteTimestamp.HasValue && this.RuleGroup.IsActive && !this.RuleGroup.DeleteTimestamp.HasValue)
                return true;
            return false;
        }
    }
}
