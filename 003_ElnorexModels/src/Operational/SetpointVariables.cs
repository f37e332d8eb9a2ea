/*
 * Byte setpoint variable codes; most take implicit values counting on from the previous member.
 */
namespace Elnorex.Models.Operational
{
    public enum SetpointVariables : byte
    {
        None = 0,
        DayTemp,
        NightTemp,
        DayHumidity,
        NightHumidity,
        DayVpd,
        NightVpd,
        DayCO2,
        Lighting,

        /// <summary>
        /// The count restarts at 10 here, leaving 9 without a member, so later members follow from
        /// it: EcTarget = 19 and TargetPreference = 23.
        /// </summary>
        DaySchedule = 10,
        NightSchedule,
        LightingIntensity,
        SpectrumLighting,

        AdditionalDryBackTarget,
        RampUpShotSizeTarget,
        RampUpShotDryBackTarget,
        MaintenanceDryBackTarget,
        OverNightDryBackTarget,

        EcTarget,

        DosingRecipe,

        /// <summary>
        /// Light control target in terms of DLI.(Daily Light Integral)
        /// </summary>
        DliPar,

        /// <summary>
        /// Fertigation control method
        /// </summary>
        CropSteeringMethod,

        TargetPreference
    }
}
