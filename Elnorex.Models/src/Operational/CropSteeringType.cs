/*
 * Names the three ways a crop steering program can be steered and maps each one to display text.
 */
namespace Elnorex.Models.Operational
{
    public enum CropSteeringType : byte
    {
        SensorBased = 1,
        TimerBased = 2,
        CustomTimerBased = 3
    }

    public static class CropSteeringTypeExtensions
    {
        public static string ToDescription(this CropSteeringType cropSteeringType)
        {
            switch (cropSteeringType)
            {
                case CropSteeringType.SensorBased:
                    return "Sensor-based";
                case CropSteeringType.TimerBased:
                    return "Timer-based";
                case CropSteeringType.CustomTimerBased:
                    return "Custom Timer-based";
                default:
                    // Reached by the default 0, which has no member, and by any other unnamed
                    // byte, so callers get an empty label.
                    return "";
            }
        }
    }
}
