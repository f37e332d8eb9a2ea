/*
 * Rule grouping with None = 0 and CropSteering = 1 as the only kind.
 */
namespace Elnorex.Models.Operational
{
    public enum RuleGroupType
    {
        None = 0,
        CropSteering = 1,
    }
}
