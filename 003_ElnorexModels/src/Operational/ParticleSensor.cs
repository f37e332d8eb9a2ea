/*
 * Numbers each sensor input from None = 0 to AnalogInput24 = 91 with no gaps, but numbered
 * families are split across ranges, so a member's value can't be worked out from its index alone.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum ParticleSensor : Int32
    {
        None = 0,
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
        /// <summary>
        /// Three switch inputs take 13 to 15 where SensorType has a single InputSwitch = 13, so the
        /// two enums part ways here: VaporPressureDeficit is 16 in this enum but 14 in SensorType,
        /// and casting one to the other by number picks a different member.
        /// </summary>
        Switch1 = 13,
        Switch2 = 14,
        Switch3 = 15,
        VaporPressureDeficit = 16,
        SoilMoisture1 = 17,
        SoilMoisture2 = 18,
        SoilMoisture3 = 19,
        SoilMoisture4 = 20,
        SoilMoisture5 = 21,
        SoilTemperature1 = 22,
        SoilTemperature2 = 23,
        SoilTemperature3 = 24,
        SoilTemperature4 = 25,
        SoilEc1 = 26,
        SoilEc2 = 27,
        SoilEc3 = 28,
        SoilEc4 = 29,
        Voltage = 30,
        Amperage = 31,
        ExpansionInput1 = 32,
        ExpansionInput2 = 33,
        ExpansionInput3 = 34,
        ExpansionInput4 = 35,
        ExpansionInput5 = 36,
        ExpansionInput6 = 37,
        ExpansionInput7 = 38,
        ExpansionInput8 = 39,
        DissolvedOxygen = 40,
        FlowRate = 41,
        OutsideTemperature = 42,
        OutsideHumidity = 43,
        OutsideVaporPressure = 44,
        OutsideAtmosphericPressure = 45,
        WindDirection = 46,
        WindSpeed = 47,
        Par = 48,
        Precipitation = 49,
        /// <summary>
        /// AnalogInput1 to AnalogInput8 are 50 to 57, that is N + 49.
        /// </summary>
        AnalogInput1 = 50,
        AnalogInput2 = 51,
        AnalogInput3 = 52,
        AnalogInput4 = 53,
        AnalogInput5 = 54,
        AnalogInput6 = 55,
        AnalogInput7 = 56,
        AnalogInput8 = 57,
        /// <summary>
        /// BacnetInput1 = 58 stands alone; BacnetInput2 to 4 are 63 to 65, and BacnetInput5 to 8
        /// are 69 to 72.
        /// </summary>
        BacnetInput1 = 58,
        CurrentLoopInput1 = 59,
        CurrentLoopInput2 = 60,
        CurrentLoopInput3 = 61,
        CurrentLoopInput4 = 62,
        BacnetInput2 = 63,
        BacnetInput3 = 64,
        BacnetInput4 = 65,
        AmbientTemperature2 = 66,
        SolutionPh2 = 67,
        CurrentLoopInput5 = 68,
        BacnetInput5 = 69,
        BacnetInput6 = 70,
        BacnetInput7 = 71,
        BacnetInput8 = 72,
        SoilMoistureSerial = 73,
        SoilTemperatureSerial = 74,
        SoilEcSerial = 75,
        /// <summary>
        /// The analog family resumes here as N + 67, e.g. AnalogInput9 = 76 and AnalogInput24 = 91,
        /// not 58 and 73.
        /// </summary>
        AnalogInput9 = 76,
        AnalogInput10 = 77,
        AnalogInput11 = 78,
        AnalogInput12 = 79,
        AnalogInput13 = 80,
        AnalogInput14 = 81,
        AnalogInput15 = 82,
        AnalogInput16 = 83,
        AnalogInput17 = 84,
        AnalogInput18 = 85,
        AnalogInput19 = 86,
        AnalogInput20 = 87,
        AnalogInput21 = 88,
        AnalogInput22 = 89,
        AnalogInput23 = 90,
        AnalogInput24 = 91
    }
}
