/*
 * Declares the shape of a rule's input and of a rule as returned: rule group, device or dosing
 * recipe, throttle, BACnet value, active flag, name, setpoint, and lists of additional devices,
 * throttles and BACnet values. The input leaves IsActive nullable and takes ICollection lists. The
 * response makes IsActive a plain bool, exposes the lists as IEnumerable, and adds an Id and
 * per-module-group throttles.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public interface IRule
    {
        Guid RuleGroupId { get; set; }

        Guid? DeviceId { get; set; }

        Guid? DosingRecipeId { get; set; }

        byte? Throttle { get; set; }

        string BacnetValue { get; set; }

        bool? IsActive { get; set; }

        string DisplayName { get; set; }

        Operational.SetpointVariables? SetpointOption { get; set; }

        ICollection<Guid> AdditionalDeviceIds { get; set; }

        ICollection<byte?> AdditionalThrottles { get; set; }

        ICollection<string> AdditionalBacnetValues { get; set; }
    }

    public interface IRuleResponse
    {
        Guid Id { get; set; }

        Guid RuleGroupId { get; set; }

        Guid? DeviceId { get; set; }

        Guid? DosingRecipeId { get; set; }

        byte? Throttle { get; set; }

        string BacnetValue { get; set; }

        bool IsActive { get; set; }

        string DisplayName { get; set; }

        Operational.SetpointVariables? SetpointOption { get; set; }

        IEnumerable<Guid> AdditionalDeviceIds { get; set; }

        IEnumerable<byte?> AdditionalThrottles { get; set; }

        IEnumerable<string> AdditionalBacnetValues { get; set; }

        IEnumerable<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; }
    }
}
