/*
 * Request model for a time-window rule. It binds a rule group to a device or dosing recipe and
 * gives the days, start and end times, and an optional throttle, BACnet value or setpoint
 * adjustment. Extra devices come with their own throttles, BACnet values and setpoint settings. It
 * implements IRule, and the DayOfWeek alias makes DaysOfWeek use the project's own day type
 * instead of System.DayOfWeek.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;

namespace Elnorex.Models.Api
{
  /// <summary>
  /// database model used by host actuator microservice on azure
  /// referenced by client project to preserve compatibility
  /// </summary>
  public class DeviceSchedule : IRule
  {
    [Required]
    public Guid RuleGroupId { get; set; }

    public Guid? DeviceId { get; set; }
    public Guid? DosingRecipeId { get; set; }

    [Required]
    public DayOfWeek DaysOfWeek { get; set; }

    [Required]
    public TimeSpan StartTime { get; set; }

    [Required]
    public TimeSpan EndTime { get; set; }

    /// <summary>
    /// The 0 to 100 range holds only when Throttle is set; a null throttle skips the check.
    /// </summary>
    [Range(0, 100)]
    public byte? Throttle { get; set; }

    public SetpointVariables? DeviceSetPointOption { get; set; }
    public decimal? DeviceSetpointOffset { get; set; }
    public string BacnetValue { get; set; }
    public int? ThrottleFadeIn { get; set; }
    public int? ThrottleFadeOut { get; set; }
    public bool? IsActive { get; set; }
    public string DisplayName { get; set; }
    public SetpointVariables? SetpointOption { get; set; }

    public ICollection<Guid> AdditionalDeviceIds { get; set; }
    public ICollection<byte?> AdditionalThrottles { get; set; }
    public ICollection<string> AdditionalBacnetValues { get; set; }

    public ICollection<SetpointVariables?> AdditionalSetpointValues { get; set; }
    public ICollection<decimal?> AdditionalSetpointOffsets { get; set; }

    public ICollection<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; }
  }
}
