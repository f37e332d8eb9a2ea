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
        /// Sensor types of the Services and Mobile code, numbered from 43. They are no other names of
        /// the members above: GetDictionary keys its entries by number.
        /// </summary>
        AnalogScale = 43,
        Co2 = 44,
        Ec = 45,
        InsideRelativeHumidity = 46,
        InsideTemperature = 47,
        NpkConfiguration = 48,
        NpkReading = 49,
        Orp = 50,
        Ph = 51,
        Scale = 52,
        Tds = 53,
        TemperatureSetpoint = 54,
        WaterLevel = 55,
        WaterTemperature = 56
    }
}
