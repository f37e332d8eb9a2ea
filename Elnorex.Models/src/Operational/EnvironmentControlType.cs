/*
 * One-byte codes for environment control actions. Values 1 to 12 form Increase/BaseLine/Decrease
 * triples, so (value - 1) / 3 gives the quantity and (value - 1) % 3 the direction; for example,
 * HumidityDecrease (6) gives 1 and 2.
 */
namespace Elnorex.Models.Operational
{
    public  enum EnvironmentControlType : byte
    {
        None = 0,
        TempIncrease = 1,
        TempBaseLine = 2,
        TempDecrease = 3,
        HumidityIncrease = 4,
        HumidityBaseLine = 5,
        HumidityDecrease = 6,
        VPDIncrease = 7,
        VPDBaseLine = 8,
        VPDDecrease = 9,
        Co2Increase = 10,
        Co2BaseLine = 11,
        Co2Decrease = 12,
        LightIntensity =13,
        LightSpectrum = 14,
        Irrigation = 15,
        DliPar = 16
    }
}
