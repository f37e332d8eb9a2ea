/*
 * Mobile platform choice, with None = 0 as the unset default.
 */
namespace Elnorex.Models.Operational
{
    public enum MobilePlatform
    {
        None = 0,
        Android,
        Apple
    }
}
