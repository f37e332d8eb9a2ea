/*
 * Request model for a repeating timer rule. It carries a start timestamp, a required Frequency and
 * Duration, and an optional SyncTime. It also carries a day/night choice, an optional start and
 * end time, and a throttle or BACnet value. Extra devices come with their own throttles and
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  /// <summary>
  /// database model used by host actuator microservice on azure
  /// referenced by client project to preserve compatibility
  /// </summary>
  public class DeviceTimer : IRule
  {
    [Required]
    public Guid RuleGroupId { get; set; }

    public Guid? DeviceId { get; set; }
    public Guid? DosingRecipeId { get; set; }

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
    /// Range applies only when Throttle has a value; a null throttle passes validation.
    /// </summary>
    [Range(0, 100)]
    public byte? Throttle { get; set; }

    public string BacnetValue { get; set; }
    public bool? IsActive { get; set; }
    public string DisplayName { get; set; }
    public SetpointVariables? SetpointOption { get; set; }

    public ICollection<Guid> AdditionalDeviceIds { get; set; }
    public ICollection<byte?> AdditionalThrottles { get; set; }
    public ICollection<string> AdditionalBacnetValues { get; set; }
    public ICollection<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; }
  }
}
