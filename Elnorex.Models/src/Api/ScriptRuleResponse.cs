/*
 * Script rule as returned: the request's schedule, activation, display name and file name plus its
 * own Id and script metadata, without the settings and variable lists the request carries.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ScriptRuleResponse
    {
        public ScriptRuleResponse()
        {
        }

        public Guid Id { get; set; }

        [Required]
        public Guid RuleGroupId { get; set; }

        /// <summary>
        /// Qualified for the same reason as in ScriptRuleRequest: System.DayOfWeek is also in
        /// scope.
        /// </summary>
        [Required]
        public Operational.DayOfWeek DaysOfWeek { get; set; }

        [Required]
        public DayNightOption DayNightOption { get; set; }

        [Required]
        public TimeSpan StartTime { get; set; }

        [Required]
        public TimeSpan EndTime { get; set; }

        public bool? IsActive { get; set; }

        public string DisplayName { get; set; }

        [Required]
        public string FileName { get; set; }

        public ScriptMetadataResponse Metadata { get; set; }
    }
}
