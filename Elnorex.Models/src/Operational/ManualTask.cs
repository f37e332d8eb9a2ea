/*
 * Holds a user-started rule and its settings under a rule group. IsDeleted and IsRuleActive both
 * read delete stamps up through RuleGroup, so that navigation must be loaded for their answers to
 * hold.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A rule that runs its device and its other rule devices when a user starts it.
    /// </summary>
    public class ManualTask : ApiEntity
    {
        /// <summary>
        /// Starts RuleDevices empty so items can be added without a null check.
        /// </summary>
        public ManualTask()
        {
            RuleDevices = new List<RuleDevice>();
        }

        public int RuleGroupId { get; set; }

        public int? DosingRecipeId { get; set; }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public bool IsDeviceOverride { get; set; }

        public bool IsActive { get; set; }

        public virtual Device Device { get; set; }

        public virtual DosingRecipe DosingRecipe { get; set; }

        public virtual RuleGroup RuleGroup { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public bool IsDeleted
        {
            get
            {
                // A missing RuleGroup or Container counts as not deleted.
                return DeleteTimestamp.HasValue ||
                    RuleGroup?.DeleteTimestamp != null
                    || RuleGroup?.Container?.DeleteTimestamp != null;
            }
        }

        public bool IsRuleActive()
        {
            if (IsActive)
            {
                // Dereferences RuleGroup without a null check, so the group must be loaded here.
                if (!DeleteTimestamp.HasValue && RuleGroup.IsActive)
                {
                    if (!RuleGroup.DeleteTimestamp.HasValue)
                    {
                        // A group with no folder passes.
                        return RuleGroup.RuleGroupFolder?.DeleteTimestamp == null;
                    }
                }
            }
            return false;
        }
    }
}
