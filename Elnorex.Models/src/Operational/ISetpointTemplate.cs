/*
 * Setpoint template contract: a start and end minute, a category, nullable blueprint and setpoint
 * ids, a mapping, and GetMappingKey.
 */
namespace Elnorex.Models.Operational
{
    public interface ISetpointTemplate
    {
        int RelativeStartMinute { get; set; }

        int RelativeEndMinute { get; set; }

        BlueprintCategory Category { get; set; }

        string GetMappingKey();

        int? BlueprintId { get; set; }

        int? SetpointId { get; set; }

        SetPointMapping SetPointMapping { get; set; }
    }
}
