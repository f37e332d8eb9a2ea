/*
 * Stage of an automation plan. None is 255, so default(BlueprintState) is Template (0), not None.
 */
namespace Elnorex.Models.Operational
{
    public enum BlueprintState : byte
    {
        None = 255,
        Template = 0,
        Setup = 1,
        Active = 2,
        PendingClose = 3,
        Closed = 4,
        Archived = 5
    }
}
