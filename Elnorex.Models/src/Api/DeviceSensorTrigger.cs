/*
 * Request model for a sensor-driven rule. It ties a rule group and a device or dosing recipe to
 * one sensor and carries a comparison type, setpoint value, deadband and offset, limited by a
 * day/night choice, an optional time window and run-duration bounds. Flags switch on override,
 * proportional control with its starting throttle and refresh rate, or adaptive light dimming.
 * Extra devices come with their own throttle and BACnet value collections.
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
  public class DeviceSensorTrigger : IRule
  {
    [Required]
    public Guid RuleGroupId { get; set; }

    public Guid? DeviceId { get; set; }
    public Guid? DosingRecipeId { get; set; }

    [Required]
    public Guid SensorId { get; set; }

    [Required]
    public DayNightOption DayNightOption { get; set; }

    [Required]
    public ComparisonType ComparisonType { get; set; }

    [Range(0, 100)]
    public byte? Throttle { get; set; }

    public string BacnetValue { get; set; }

    public TimeSpan? MinimumDuration { get; set; }
    public TimeSpan? MinRunDuration { get; set; }
    public TimeSpan? MaxRunDuration { get; set; }
    public bool? MaxRunForceOff { get; set; }
    public TimeSpan? StartTime { get; set; }
    public TimeSpan? EndTime { get; set; }
    public bool IsOverride { get; set; }
    public bool IsProportionalControl { get; set; }
    public byte? PropControlStartingThrottle { get; set; }
    public TimeSpan? PropControlRefreshRate { get; set; }
    public bool IsAdaptiveLightDimming { get; set; }
    public bool? IsActive { get; set; }
    public string DisplayName { get; set; }
    public bool BypassFirmwareCheck { get; set; }
    public SetpointVariables? SetpointOption { get; set; }

    /// <summary>
    /// SetpointValue, Deadband and SetpointOffset are non-nullable decimals, so Required never
    /// fails on them; a value that is never set stays 0.
    /// </summary>
    [Required]
    public decimal SetpointValue { get; set; }

    [Required]
    public decimal Deadband { get; set; }

    [Required]
    public decimal SetpointOffset { get; set; }

    public ICollection<Guid> AdditionalDeviceIds { get; set; }
    public ICollection<byte?> AdditionalThrottles { get; set; }
    public ICollection<string> AdditionalBacnetValues { get; set; }
    public ICollection<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; }
  }
}
