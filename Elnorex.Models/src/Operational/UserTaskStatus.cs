/*
 * Byte task states 0 to 4, with Open = 0 as the default value.
 */
namespace Elnorex.Models.Operational
{
    /// <summary>
    /// An enum representing a simple CMMS status.
    /// </summary>
    public enum UserTaskStatus : byte
    {
        Open = 0,
        Started = 1,
        Complete = 2,
        Upcomming = 3,
        PastDue = 4
    }
}
