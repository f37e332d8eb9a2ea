/*
 * Byte UI time windows 0 to 4, with Custom at byte.MaxValue, which is 255.
 */
namespace Elnorex.Models.Operational
{
    public enum UIReportingPeriod : byte
    {
        LastHour = 0

        , Last6Hours = 1

        , LastDay = 2

        , Last3Days = 3

        , Last7Days = 4

        , Custom = byte.MaxValue
    }
}
