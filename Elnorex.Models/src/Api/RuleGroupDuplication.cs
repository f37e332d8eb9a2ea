/*
 * Identifies, by Guid, the rule group to copy from.
 */
using System;

namespace Elnorex.Models.Api
{
    public class RuleGroupDuplication
    {
        public Guid SourceRuleGroupId { get; set; }
    }
}
