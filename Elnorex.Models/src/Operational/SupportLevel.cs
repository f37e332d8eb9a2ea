/*
 * Support tiers numbered implicitly 0 to 2, with Standard as the default.
 */
namespace Elnorex.Models.Operational
{
    public enum SupportLevel:byte
    {
        Standard = 0,
        Full,
        Onsite
    }
}
