/*
 * Sensor measurement kinds numbered apart from ParticleSensor; the names match it up to 12, but
 * from 13 onward the same names map to different values, e.g. Voltage is 16 here but 30 there.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum SensorType : Int32
    {
        /// <summary>
        /// None is 255, not 0, so default(SensorType) is 0 with no named member, and a check
        /// against None alone misses unset values.
        /// </summary>
        None = 255,
        AmbientTemperature = 1,
        AmbientHumidity = 2,
        AmbientCo2 = 3,
        SolutionTemperature = 4,
        SolutionPh = 5,
        SolutionTds = 6,
        SolutionFloat = 7,
        LightLevel = 8,
        BatteryLevel = 9,
        SoilMoisture = 10,
        SoilSalinity = 11,
        SoilTemperature = 12,
        InputSwitch = 13,
        VaporPressureDeficit = 14,
        SoilEc = 15,
        Voltage = 16,
        Amperage = 17,
        PumpAlarm = 18,
        DissolvedOxygen = 19,
        FlowRate = 20,

        OutsideTemperature = 21,
        OutsideHumidity = 22,
        OutsideVaporPressure = 23,
        OutsideAtmosphericPressure = 24,
        WindDirection = 25,
        WindSpeed = 26,
        Par = 27,
        Precipitation = 28,
        DifferentialPressure = 29,
        DailyLightIntegral = 30,
        ElectricalResistance = 31,
        ReactiveOxygenSpecies = 32,
        ColorTemperature = 33,
        LightFlicker = 34,
        LeafTemperature = 35,
        WaterPressure = 36,
        OxidationReductionPotential = 37,
        /// <summary>
        /// Members from here take implicit values 38 to 42, so a member inserted above shifts them,
        /// e.g. AuxiliaryFlowRate = 42.
        /// </summary>
        EPar,
        TankLevel,
        TankVolume,
        AirVelocity,
        AuxiliaryFlowRate,

        /// <summary>
        /// Sensor types of the Services and Mobile code. Those that name a kind above are other names of
        /// it (the Takkt calibration offers SolutionPh and calibrates it as Ph); the others are numbered
        /// from 43.
        /// </summary>
        AnalogScale = 43,
        Co2 = AmbientCo2,
        Ec = 45,
        InsideRelativeHumidity = AmbientHumidity,
        InsideTemperature = AmbientTemperature,
        NpkConfiguration = 48,
        NpkReading = 49,
        Orp = OxidationReductionPotential,
        Ph = SolutionPh,
        Scale = 52,
        Tds = SolutionTds,
        TemperatureSetpoint = 54,
        WaterLevel = 55,
        WaterTemperature = SolutionTemperature
    }
}
