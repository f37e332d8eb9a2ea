/*
 * Names the four timeline series kinds; DeviceSchedule is 0, the default.
 */
namespace Elnorex.Models.Api.v2
{
    public enum TimelineSeriesType
    {
        DeviceSchedule,
        DeviceTimer,
        EntityUpdate,
        CropSteeringTimer
    }
}
