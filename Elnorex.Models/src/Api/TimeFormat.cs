/*
 * Names the two clock styles; TwentyFourHour is 0, the default.
 */
namespace Elnorex.Models.Api
{
    public enum TimeFormat
    {
        TwentyFourHour,
        TwelveHour
    }
}
