/*
 * Growth stages start at 1, so the default value 0 has no named member.
 */
namespace Elnorex.Models.Operational
{
    public enum GrowthStages : byte
    {
        Vegetative = 1,
        EarlyFlower,
        MidFlower,
        LateFlower
    }
}
