/*
 * Response shape of a stored timer rule, implementing IRuleResponse. It mirrors the timer request
 * fields, adds the rule Id and an optional crop steering program, makes IsActive a required plain
 * bool, and exposes collections as IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  public class DeviceTimerResponse : IRuleResponse
  {
    [Required]
    public Guid Id { get; set; }

    [Required]
    public Guid RuleGroupId { get; set; }

    public Guid? DeviceId { get; set; }
    public Guid? DosingRecipeId { get; set; }
    public Guid? CropSteeringProgramId { get; set; }

    [Required]
    public DayNightOption DayNightOption { get; set; }

    public TimeSpan? StartTime { get; set; }
    public TimeSpan? EndTime { get; set; }

    [Required]
    public DateTime StartTimestamp { get; set; }

    public TimeSpan? SyncTime { get; set; }

    [Required]
    public TimeSpan Frequency { get; set; }

    [Required]
    public TimeSpan Duration { get; set; }

    /// <summary>
    /// Throttle has no Range bound here, so this type accepts any byte from 0 to 255.
    /// </summary>
    public byte? Throttle { get; set; }

    public string BacnetValue { get; set; }

    [Required]
    public bool IsActive { get; set; }

    public string DisplayName { get; set; }

    public SetpointVariables? SetpointOption { get; set; }

    public IEnumerable<Guid> AdditionalDeviceIds { get; set; }
    public IEnumerable<byte?> AdditionalThrottles { get; set; }
    public IEnumerable<string> AdditionalBacnetValues { get; set; }

    /// <summary>
    /// Defaults to an empty array, so enumerating a new instance yields nothing instead of failing
    /// on null.
    /// </summary>
    public IEnumerable<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; } = new ModuleGroupRuleThrottle[] { };
  }
}
