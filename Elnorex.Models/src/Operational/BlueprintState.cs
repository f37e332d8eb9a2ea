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
        Archived = 5,

        /// <summary>
        /// The passing states, after Archived: numbered from 6.
        /// </summary>
        Activating = 6,
        Archiving = 7,
        Deactivating = 8,
        Paused = 9
    }
}
