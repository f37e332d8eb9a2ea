/*
 * Container kinds numbered implicitly from 0 with no None member, so an unset value reads as
 * OneGallonPot.
 */
namespace Elnorex.Models.Operational
{
    public enum SubstrateContainer
    {
        OneGallonPot,
        TwoGallonPot,
        ThreeGallonPot,
        FiveGallonPot,
        SevenGallonPot,
        TenGallonPot,
        RockwoolDeltaSixPointFive,
        RockwoolDeltaTen,
        RockwoolHugo,
        RockwoolUniSlab,
        RockwoolMama,
        RockwoolSlab,
        RockwoolSixBySixByFour
    }
}
