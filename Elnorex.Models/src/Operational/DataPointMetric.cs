/*
 * Defines the numeric metric codes for sensor data points and translates them to display text, to
 * a SensorType, and to the units a metric accepts, and maps display text back to a metric. Many
 * members are other names for one value, so each switch lists a value once under one name and
 * every alias reaches the same case. ToDescription is the hub: GetDescriptions and
 * GetFromDescription run every enum value through it. The three per-metric lookups fall back to a
 * default (the enum name, SensorType.None, or an empty array) for values they do not list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Other names of a metric stand beside it, the same pairs as the sensor types of GetSensorType
    /// (AmbientTemperature = Temperature, SoilEc = ElectricalConductivity), ordered so that
    /// ToString gives the metric's own name.
    /// </summary>
    public enum DataPointMetric : int
    {
        /// <summary>
        /// A lowercase alias for 0. C# lets a member refer to one declared after it, as here and at
        /// AmbientTemperature, PPFD and others.
        /// </summary>
        none = None,
        None = 0,
        AmbientTemperature = Temperature,
        Temperature = 1,
        AmbientHumidity = Humidity,
        Humidity = 2,
        VaporPressureDeficit = 3,
        VaporPressureDifficit = VaporPressureDeficit,
        CarbonDioxideLevel = 4,
        Co2 = CarbonDioxideLevel,
        LightLevel = 5,
        Light = LightLevel,
        PPFD = Par,
        Par = 6,
        Ppfd = Par,
        DailyLightIntegral = 7,
        ReactiveOxygenSpecies = 8,
        ColorTemperature = 9,
        LightFlicker = 10,
        OutsideVaporPressure = VaporPressure,

        /// <summary>
        /// Numbers come in groups with gaps: 1–10, 51–55, 101–107, 201–203, 401–403, 903 upward,
        /// and 255. A value is identified only by its number, so renumbering a member changes the
        /// meaning of any value held under the old number.
        /// </summary>
        VaporPressure = 51,
        AtmosphericPressure = 52,
        OutsideAtmosphericPressure = AtmosphericPressure,
        WindDirection = 53,
        WindSpeed = 54,
        Precipitation = 55,
        LiquidPH = Acidity,
        Ph = Acidity,

        /// <summary>
        /// Acidity, and its aliases LiquidPH and Ph, map to the text "pH", SensorType.SolutionPh
        /// and the single pH unit.
        /// </summary>
        Acidity = 101,
        Tds = TotalDissolvedSolids,
        TotalDissolvedSolids = 102,
        TDS = TotalDissolvedSolids,
        OxidationReductionPotential = 103,
        FloatLevel = 104,
        Float = FloatLevel,
        SolutionFloat = FloatLevel,
        TankLevel = 105,
        TankVolume = 106,
        WaterPressure = 107,
        SoilMoisture = WaterContent,

        WaterContent = 201,  // Not to be confused with Humidity, this is soil data
        SoilEc = ElectricalConductivity,
        ElectricalConductivity = 202, // Not to be confused with Total Dissolved Solids, this is soil data
        AirVelocity = 203, // Not to be confused with Wind data

        /// <summary>
        /// The byte.MaxValue that the FlatBuffers factories write for "no calibration metric".
        /// </summary>
        NotSet = 255,

        /// <summary>
        /// Numbering continues at 401 and at 903. FluidFlow and DigitalState below are aliases, so
        /// the switches reach them through FlowRate and SwitchState.
        /// </summary>
        DissolvedOxygen = 401,
        FluidFlow = FlowRate,
        FlowRate = 402,
        AuxiliaryFlowRate = 403,

        ElectricCurrent = 903,
        Current = ElectricCurrent,
        DigitalState = SwitchState,
        SwitchState = 904,
        BatteryLevel = 905,
        Voltage = 906,
        ElectricalResistance = 907,

        /// <summary>
        /// Metrics of the Services and Mobile code with no counterpart above take the next free
        /// numbers, 908 upwards.
        /// </summary>
        AnalogInput1 = 908,
        AnalogInput2 = 909,
        AnalogInput3 = 910,
        AnalogInput4 = 911,
        BinaryStatus = 912,
        /// <summary>
        /// Conductivity (913) and Flow (920) are separate values from ElectricalConductivity (202)
        /// and FlowRate (402). They get their enum name as text, SensorType.None and no units.
        /// </summary>
        Conductivity = 913,
        ConductivityRaw = 914,
        DeliveredPower = 915,
        Dewpoint = 916,
        DifferentialPressure = 917,
        Enthalpy = 918,
        EstimatedWaterHeight = 919,
        Flow = 920,
        LightFixture = 921,
        Lumens = 922,
        PressureSensor = 923,
        RawTemperature = 924,
        RelativeHumidityLevel = 925,
        SignalStrength = 926,
        StaticPressure = 927,
        /// <summary>
        /// A new metric has no custom text, sensor type or units until ToDescription, GetSensorType
        /// and GetUnitOfMeasures list it. Until then it falls to their defaults, as 908–928 do.
        /// </summary>
        WaterReservoir = 928,
    }

    public static class DataPointMetricExtensions
    {
        /// <summary>
        /// Aliases carry the same value, so Ph and LiquidPH give "pH" and Co2 gives "CO₂". The
        /// values not listed (0, Temperature, Humidity, Voltage, NotSet and 908–928) reach the
        /// default. A new or changed text must not equal another value's text, or
        /// GetFromDescription returns whichever value comes first.
        /// </summary>
        public static string ToDescription(this DataPointMetric metric)
        {
            switch (metric)
            {
                // The case order is not numeric. Because each value appears once, the order does
                // not change the result.
                case DataPointMetric.Acidity:
                    return "pH";
                case DataPointMetric.AtmosphericPressure:
                    return "Atmospheric Pressure";
                case DataPointMetric.BatteryLevel:
                    return "Battery Level";
                case DataPointMetric.CarbonDioxideLevel:
                    return "CO₂";
                case DataPointMetric.DailyLightIntegral:
                    return "DLI";
                case DataPointMetric.ReactiveOxygenSpecies:
                    return "ROS";
                case DataPointMetric.DissolvedOxygen:
                    return "DO";
                case DataPointMetric.ElectricalConductivity:
                    return "Electrical Conductivity";
                case DataPointMetric.ElectricCurrent:
                    return "Electrical Current";
                case DataPointMetric.ElectricalResistance:
                    return "Electrical Resistance";
                case DataPointMetric.FloatLevel:
                    return "Float Level";
                case DataPointMetric.FlowRate:
                    return "Flow Rate (Inline Dosing)";
                case DataPointMetric.AuxiliaryFlowRate:
                    return "Flow Rate (Auxiliary)";
                case DataPointMetric.LightLevel:
                    return "Light Level";
                case DataPointMetric.Par:
                    return "PAR";
                case DataPointMetric.Precipitation:
                    return "Precipitation";
                case DataPointMetric.SwitchState:
                    return "On/Off (Switch)";
                case DataPointMetric.TotalDissolvedSolids:
                    return "TDS";
                case DataPointMetric.VaporPressureDeficit:
                    return "VPD";
                case DataPointMetric.WaterContent:
                    return "VWC";
                case DataPointMetric.VaporPressure:
                    return "Vapor Pressure";
                case DataPointMetric.WindDirection:
                    return "Wind (Direction)";
                case DataPointMetric.WindSpeed:
                    return "Wind (Speed)";
                case DataPointMetric.ColorTemperature:
                    return "Correlated Color Temperature (CCT)";
                case DataPointMetric.LightFlicker:
                    return "Light Flicker";
                case DataPointMetric.WaterPressure:
                    return "Water Pressure";
                case DataPointMetric.OxidationReductionPotential:
                    return "ORP";
                case DataPointMetric.TankLevel:
                    return "Tank Level";
                case DataPointMetric.TankVolume:
                    return "Tank Volume";
                case DataPointMetric.AirVelocity:
                    return "Air Velocity";
                default:
                    // The remaining descriptions are the exact same as the enum names.
                    return metric.ToString();
            }
        }

        /// <summary>
        /// A null metric is read as None, which GetSensorType maps to SensorType.None.
        /// </summary>
        public static SensorType GetSensorType(this DataPointMetric? metric)
            => GetSensorType(metric.GetValueOrDefault(DataPointMetric.None));

        /// <summary>
        /// Every named value from 1 to 907 maps to one SensorType. Aliases follow their value; for
        /// example, Co2 (4) reaches the CarbonDioxideLevel case and gives AmbientCo2.
        /// </summary>
        public static SensorType GetSensorType(this DataPointMetric metric)
        {
            switch (metric)
            {
                case DataPointMetric.Temperature:
                    return SensorType.AmbientTemperature;
                case DataPointMetric.Humidity:
                    return SensorType.AmbientHumidity;
                case DataPointMetric.VaporPressureDeficit:
                    return SensorType.VaporPressureDeficit;
                case DataPointMetric.CarbonDioxideLevel:
                    return SensorType.AmbientCo2;
                case DataPointMetric.LightLevel:
                    return SensorType.LightLevel;
                case DataPointMetric.Par:
                    return SensorType.Par;
                case DataPointMetric.DailyLightIntegral:
                    return SensorType.DailyLightIntegral;
                case DataPointMetric.ReactiveOxygenSpecies:
                    return SensorType.ReactiveOxygenSpecies;
                case DataPointMetric.ColorTemperature:
                    return SensorType.ColorTemperature;
                case DataPointMetric.LightFlicker:
                    return SensorType.LightFlicker;
                case DataPointMetric.AirVelocity:
                    return SensorType.AirVelocity;

                case DataPointMetric.VaporPressure:
                    return SensorType.OutsideVaporPressure;
                case DataPointMetric.AtmosphericPressure:
                    return SensorType.OutsideAtmosphericPressure;
                case DataPointMetric.WindDirection:
                    return SensorType.WindDirection;
                case DataPointMetric.WindSpeed:
                    return SensorType.WindSpeed;
                case DataPointMetric.Precipitation:
                    return SensorType.Precipitation;

                case DataPointMetric.Acidity:
                    return SensorType.SolutionPh;
                case DataPointMetric.TotalDissolvedSolids:
                    return SensorType.SolutionTds;
                case DataPointMetric.OxidationReductionPotential:
                    return SensorType.OxidationReductionPotential;
                case DataPointMetric.FloatLevel:
                    return SensorType.SolutionFloat;
                case DataPointMetric.TankLevel:
                    return SensorType.TankLevel;
                case DataPointMetric.TankVolume:
                    return SensorType.TankVolume;
                case DataPointMetric.DissolvedOxygen:
                    return SensorType.DissolvedOxygen;
                case DataPointMetric.FlowRate:
                    return SensorType.FlowRate;
                case DataPointMetric.AuxiliaryFlowRate:
                    return SensorType.AuxiliaryFlowRate;
                case DataPointMetric.WaterPressure:
                    return SensorType.WaterPressure;

                case DataPointMetric.WaterContent:
                    return SensorType.SoilMoisture;
                case DataPointMetric.ElectricalConductivity:
                    return SensorType.SoilEc;

                case DataPointMetric.ElectricCurrent:
                    return SensorType.Amperage;
                case DataPointMetric.SwitchState:
                    return SensorType.InputSwitch;
                case DataPointMetric.BatteryLevel:
                    return SensorType.BatteryLevel;
                case DataPointMetric.Voltage:
                    return SensorType.Voltage;
                case DataPointMetric.ElectricalResistance:
                    return SensorType.ElectricalResistance;

                // Reached only by 0, NotSet (255) and 908–928.
                default:
                    return SensorType.None;
            }
        }

        public static IEnumerable<string> GetDescriptions()
        {
            // Enum.GetValues yields one entry per name, so aliased values appear several times.
            // Distinct keeps one entry per number, in the ascending order GetValues sorts these
            // non-negative values. The result also includes the texts for 0 and NotSet.
            var values = Enum.GetValues(typeof(DataPointMetric)).Cast<DataPointMetric>().Distinct();
            var descriptions = new List<string>();
            foreach (var value in values)
                descriptions.Add(ToDescription(value));
            return descriptions;
        }

        /// <summary>
        /// Compares each value's ToDescription to description with exact, case-sensitive equality
        /// and returns the first match. Unmatched text, such as "Soil Moisture" or null, returns
        /// None, the same result as None's own text.
        /// </summary>
        public static DataPointMetric GetFromDescription(string description)
        {
            var values = Enum.GetValues(typeof(DataPointMetric));
            // Aliases repeat a value without changing the result, so no Distinct is needed. Values
            // come in ascending numeric order, so among values sharing a text the lowest number
            // wins.
            foreach (var value in values)
                if (ToDescription((DataPointMetric)value) == description) return (DataPointMetric)value;
            return DataPointMetric.None;
        }

        /// <summary>
        /// Returns a new array on each call, so a caller may change it freely. Aliases such as Ppfd
        /// reach the Par case and give PPFD.
        /// </summary>
        public static IEnumerable<UnitOfMeasure> GetUnitOfMeasures(this DataPointMetric metric)
        {
            switch (metric)
            {
                case DataPointMetric.Temperature:
                    return new[] { UnitOfMeasure.Celsius, UnitOfMeasure.Fahrenheit };
                // These three metrics share one case and so get the same two units; changing it
                // changes all three.
                case DataPointMetric.Humidity:
                case DataPointMetric.WaterContent:
                case DataPointMetric.DissolvedOxygen:
                    return new[] { UnitOfMeasure.Percentage, UnitOfMeasure.MilligramsPerLiter };
                case DataPointMetric.Acidity:
                    return new[] { UnitOfMeasure.pH };
                case DataPointMetric.CarbonDioxideLevel:
                    return new[] { UnitOfMeasure.PartsPerMillion };
                case DataPointMetric.TotalDissolvedSolids:
                    return new[] { UnitOfMeasure.PartsPerMillion, UnitOfMeasure.EC };
                case DataPointMetric.OxidationReductionPotential:
                    return new[] { UnitOfMeasure.MilliVolts };
                case DataPointMetric.FloatLevel:
                    return new[] { UnitOfMeasure.HighLow, UnitOfMeasure.Percentage };
                case DataPointMetric.TankLevel:
                    return new[] { UnitOfMeasure.Percentage, UnitOfMeasure.Inches, UnitOfMeasure.Meters };
                case DataPointMetric.TankVolume:
                    return new[] { UnitOfMeasure.Gallons, UnitOfMeasure.Liters };
                case DataPointMetric.LightLevel:
                    return new[] { UnitOfMeasure.Lux, UnitOfMeasure.WattsPerSquareMeter };
                // BatteryLevel and Voltage share this case, as FlowRate and AuxiliaryFlowRate
                // share theirs below.
                case DataPointMetric.BatteryLevel:
                case DataPointMetric.Voltage:
                    return new[] { UnitOfMeasure.Volts, UnitOfMeasure.MilliVolts };
                case DataPointMetric.VaporPressure:
                case DataPointMetric.VaporPressureDeficit:
                    return new[] { UnitOfMeasure.kPa, UnitOfMeasure.Millibars };
                case DataPointMetric.AtmosphericPressure:
                    return new[] { UnitOfMeasure.kPa, UnitOfMeasure.Millibars, UnitOfMeasure.PoundsPerSquareInch };
                case DataPointMetric.WaterPressure:
                    return new[] { UnitOfMeasure.kPa, UnitOfMeasure.Bars, UnitOfMeasure.PoundsPerSquareInch };
                case DataPointMetric.ElectricalConductivity:
                    return new[] { UnitOfMeasure.EC, UnitOfMeasure.DeciSiemensPerMeter, UnitOfMeasure.MicroSiemensPerCentimeter };
                case DataPointMetric.ElectricCurrent:
                    return new[] { UnitOfMeasure.Amperes };
                case DataPointMetric.SwitchState:
                    return new[] { UnitOfMeasure.OnOff };
                case DataPointMetric.FlowRate:
                case DataPointMetric.AuxiliaryFlowRate:
                    return new[] { UnitOfMeasure.GallonsPerMinute };
                case DataPointMetric.WindDirection:
                    return new[] { UnitOfMeasure.Angle };
                case DataPointMetric.WindSpeed:
                    return new[] { UnitOfMeasure.MetersPerSecond, UnitOfMeasure.MilesPerHour, UnitOfMeasure.KilometersPerHour };
                case DataPointMetric.Par:
                    return new[] { UnitOfMeasure.PPFD };
                case DataPointMetric.AirVelocity:
                    return new[] { UnitOfMeasure.MetersPerSecond, UnitOfMeasure.FeetPerMinute };
                case DataPointMetric.Precipitation:
                    return new[] { UnitOfMeasure.MillimetersPerHour };
                case DataPointMetric.DailyLightIntegral:
                    return new[] { UnitOfMeasure.MolesPerSquareMeterPerDay };
                case DataPointMetric.ElectricalResistance:
                    return new[] { UnitOfMeasure.Ohms };
                case DataPointMetric.ReactiveOxygenSpecies:
                    return new[] { UnitOfMeasure.PartsPerMillion, UnitOfMeasure.PartsPerBillion };
                case DataPointMetric.ColorTemperature:
                    return new[] { UnitOfMeasure.DegreesKelvin };
                case DataPointMetric.LightFlicker:
                    return new[] { UnitOfMeasure.Hertz };
                default:
                    // Reached by the same values as GetSensorType's default (0, NotSet and
                    // 908–928); these get an empty array, not null.
                    return new UnitOfMeasure[0];
            }
        }
    }
}
