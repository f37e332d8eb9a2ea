/*
 * Light make and model, numbered implicitly 0 to 13 in listed order, so inserting a member
 * mid-list shifts every later value.
 */
namespace Elnorex.Models.Operational
{
    public enum LightMakeModel
    {
        None = 0,
        ThinkGrow,
        DutchLightingInnovations,
        Hydrofarm,
        Scynce,
        Fohse,
        Revolution,
        DutchLightingInnovationsCRIUV,
        ThinkGrowModelIPlus,
        TrolmasterLED,
        TrolmasterHID,
        TrolmasterSpectrum,
        FohseA3iPro,
        Illuminar
    }
}
