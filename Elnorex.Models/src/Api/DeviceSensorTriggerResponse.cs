/*
 * Response shape of a stored sensor trigger rule, implementing IRuleResponse. It repeats the
 * request's comparison, setpoint, deadband, timing and proportional control fields. It adds the
 * rule Id, the sensor's integer ParticleSensorId beside its Guid, and an optional crop steering
 * program. IsActive becomes a plain bool instead of the request's nullable one, and collections
 * are IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  public class DeviceSensorTriggerResponse : IRuleResponse
  {
    [Required]
    public Guid Id { get; set; }

    [Required]
    public Guid RuleGroupId { get; set; }

    public Guid? DeviceId { get; set; }
    public Guid? DosingRecipeId { get; set; }

    [Required]
    public Guid SensorId { get; set; }

    [Required]
    public int ParticleSensorId { get; set; }

    public Guid? CropSteeringProgramId { get; set; }

    [Required]
    public DayNightOption DayNightOption { get; set; }

    [Required]
    public ComparisonType ComparisonType { get; set; }

    public byte? Throttle { get; set; }

    public string BacnetValue { get; set; }

    public TimeSpan? MinimumDuration { get; set; }
    public TimeSpan? MinRunDuration { get; set; }
    public TimeSpan? MaxRunDuration { get; set; }
    public bool? MaxRunForceOff { get; set; }
    public TimeSpan? StartTime { get; set; }
    public TimeSpan? EndTime { get; set; }

    [Required]
    public bool IsOverride { get; set; }

    [Required]
    public bool IsProportionalControl { get; set; }

    public byte? PropControlStartingThrottle { get; set; }
    public TimeSpan? PropControlRefreshRate { get; set; }
    public bool IsAdaptiveLightDimming { get; set; }

    [Required]
    public bool IsActive { get; set; }

    public string DisplayName { get; set; }

    public SetpointVariables? SetpointOption { get; set; }

    [Required]
    public decimal SetpointValue { get; set; }

    /// <summary>
    /// Unlike the request model, SetpointOffset carries no Required attribute; as a non-nullable
    /// decimal it reads 0 when never set.
    /// </summary>
    public decimal SetpointOffset { get; set; }

    [Required]
    public decimal Deadband { get; set; }

    public IEnumerable<Guid> AdditionalDeviceIds { get; set; }
    public IEnumerable<byte?> AdditionalThrottles { get; set; }
    public IEnumerable<string> AdditionalBacnetValues { get; set; }

    /// <summary>
    /// Initialized to an empty array so the property is non-null on a new instance; only an
    /// explicit null assignment makes it null.
    /// </summary>
    public IEnumerable<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; } = new ModuleGroupRuleThrottle[] { };
  }
}
