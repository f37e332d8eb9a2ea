/*
 * Byte setpoint variable codes; most take implicit values counting on from the previous member.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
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
        LightIntensity = LightingIntensity,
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

        TargetPreference,

        /// <summary>
        /// Setpoint names of the Services code, numbered from 24.
        /// </summary>
        AirHumidity = 24,
        AirTemperature = 25,
        CO2 = 26,
        DamperPositionRange = 27,
        DayNightToggle = 28,
        Dewpoint = 29,
        EndTime = 30,
        Intensity = 31,
        MaxSoilECByDay = 32,
        MinSoilECByDay = 33,
        NorrorexThrottle = 34,
        SetpointValue = 35,
        StartTime = 36,
        Tds = 37,
        Throttle = 38,
        ThrottleRange = 39,
        Vpd = 40,
        WaterTemperature = 41,
    }
}
