/*
 * Links a module group to an optional throttle value for a rule.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ModuleGroupRuleThrottle
    {
        public Guid ModuleGroupId { get; set; }
        public byte? Throttle { get; set; }
    }
}
