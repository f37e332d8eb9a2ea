/*
 * Each value is the period length in seconds, e.g. SixHour = 6 × 3600 = 21600.
 */
namespace Elnorex.Models.Reports
{
    public enum ReportingPeriod
    {
        None = 0,
        Minute = 60,
        FiveMinute = 300,
        TenMinute = 600,
        Hour = 3600,
        SixHour = 21600,
        Day = 86400
    }
}
