/*
 * Request body for a manual task rule that implements IRule. It targets a rule group for a set
 * Duration and may name a device or a dosing recipe. Validation requires RuleGroupId and Duration
 * and limits Throttle to 0–100.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ManualTask : IRule
    {
        [Required]
        public Guid RuleGroupId { get; set; }
        public Guid? DeviceId { get; set; }
        public Guid? DosingRecipeId { get; set; }
        [Required]
        public TimeSpan Duration { get; set; }
        [Range(0, 100)]
        public byte? Throttle { get; set; }
        public string BacnetValue { get; set; }
        public bool? IsDeviceOverride { get; set; }
        public bool? IsActive { get; set; }
        public string DisplayName { get; set; }
        public SetpointVariables? SetpointOption { get; set; }
        /// <summary>
        /// The Additional collections list extra devices beside DeviceId. The Range check on
        /// Throttle does not reach entries in AdditionalThrottles.
        /// </summary>
        public ICollection<Guid> AdditionalDeviceIds { get; set; }
        public ICollection<byte?> AdditionalThrottles { get; set; }
        public ICollection<string> AdditionalBacnetValues { get; set; }
        public ICollection<bool> AdditionalIsDeviceOverrides { get; set; }
    }
}
