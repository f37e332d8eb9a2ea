/*
 * Notification kinds numbered implicitly 0 to 6, plus All at byte.MaxValue, which is 255, in an
 * int enum.
 */
namespace Elnorex.Models.Operational
{
    public enum NotificationType
    {
        SensorAlert = 0,

        ModuleAlert,

        ParticleEvent,

        UserTaskCreated,

        UserTaskExpired,

        CropSteeringProgramSuggestion,

        CropSteeringProgramAlert,

        All = byte.MaxValue
    }
}
