/*
 * Response shape of a stored schedule rule, implementing IRuleResponse. It mirrors the request
 * fields and adds the rule Id, an optional crop steering program and an update timestamp. It also
 * adds setpoint-adjusted throttles, both for the main device and for each additional device.
 * Collections are exposed as IEnumerable rather than the request's ICollection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;

namespace Elnorex.Models.Api
{
  public class DeviceScheduleResponse : IRuleResponse
  {
    [Required]
    public Guid Id { get; set; }

    [Required]
    public Guid RuleGroupId { get; set; }

    public Guid? DeviceId { get; set; }
    public Guid? DosingRecipeId { get; set; }
    public Guid? CropSteeringProgramId { get; set; }

    [Required]
    public DayOfWeek DaysOfWeek { get; set; }

    [Required]
    public TimeSpan StartTime { get; set; }

    [Required]
    public TimeSpan EndTime { get; set; }

    /// <summary>
    /// No Range attribute here, unlike the request model, so this type itself does not bound
    /// Throttle beyond the byte range of 0 to 255.
    /// </summary>
    public byte? Throttle { get; set; }

    public byte? SetpointAdjustedThrottle { get; set; }
    public string BacnetValue { get; set; }

    public int? ThrottleFadeIn { get; set; }
    public int? ThrottleFadeOut { get; set; }

    [Required]
    public bool IsActive { get; set; }

    public string DisplayName { get; set; }

    public SetpointVariables? SetpointOption { get; set; }

    public SetpointVariables? DeviceSetpointOption { get; set; }
    public decimal? DeviceSetpointOffset { get; set; }

    public IEnumerable<Guid> AdditionalDeviceIds { get; set; }

    public IEnumerable<byte?> AdditionalThrottles { get; set; }

    public IEnumerable<string> AdditionalBacnetValues { get; set; }

    public IEnumerable<SetpointVariables?> AdditionalSetpointValues { get; set; }

    public IEnumerable<byte?> AdditionalAdjustedThrottles { get; set; }

    public IEnumerable<decimal?> AdditionalSetpointOffsets { get; set; }

    [Required]
    public DateTime UpdateTimestamp { get; set; }

    /// <summary>
    /// Starts as an empty array, so a new response enumerates with no items rather than null unless
    /// a caller assigns null.
    /// </summary>
    public IEnumerable<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; } = new ModuleGroupRuleThrottle[] { };
  }
}
