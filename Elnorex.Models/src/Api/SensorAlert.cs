/*
 * Defines the input and output shapes of a sensor alert. An alert is a comparison of a sensor's
 * value against a decimal Threshold within a rule group, with an optional minimum duration, an
 * optional start and end time, and email and push notification targets. The response adds an Id
 * and makes the optional IsActive and EmailGroupIds required members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class SensorAlert
    {
        [Required]
        public Guid RuleGroupId { get; set; }
        [Required]
        public Guid SensorId { get; set; }
        [Required]
        public DayNightOption DayNightOption { get; set; }
        [Required]
        public ComparisonType ComparisonType { get; set; }
        [Required]
        public Decimal Threshold { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        /// <summary>
        /// EmailAddresses is a single string and, being Required, fails validation when empty.
        /// EmailGroupIds may be left null.
        /// </summary>
        [Required]
        public String EmailAddresses { get; set; }
        public IEnumerable<Guid> EmailGroupIds { get; set; }
        [Required]
        public Boolean SendPushNotifications { get; set; }
        /// <summary>
        /// IsActive is nullable in the request so a caller can leave it unset, whereas the response
        /// always carries a value.
        /// </summary>
        public Boolean? IsActive { get; set; }
    }

    public class SensorAlertResponse
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public Guid RuleGroupId { get; set; }
        [Required]
        public DayNightOption DayNightOption { get; set; }
        [Required]
        public ComparisonType ComparisonType { get; set; }
        [Required]
        public Decimal Threshold { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        [Required]
        public String EmailAddresses { get; set; }
        [Required]
        public IEnumerable<Guid> EmailGroupIds { get; set; }
        [Required]
        public Boolean SendPushNotifications { get; set; }
        [Required]
        public Boolean IsActive { get; set; }
        [Required]
        public Guid SensorId { get; set; }
    }
}
