/*
 * Extension methods that translate SensorType into display labels, a fixed grouping order, related
 * setpoint variables, data point metrics, calibration support and a default Particle.io sensor.
 * Each is a stateless switch or list lookup, so a new SensorType member must be added to every
 * method that should recognise it. Members left out fall back to "None", int.MaxValue, an empty
 * array, DataPointMetric.None, false or ParticleSensor.None. GetDescriptions calls ToDescription
 * for every defined value, and GetDictionary builds an id-to-label map from EnumDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational.Setpoint;
using Elnorex.Models.Operational.SetpointPrograms;

namespace Elnorex.Models.Operational
{
    public static class SensorTypeExtensions
    {
        /// <summary>
        /// Several labels differ from the member names, and the abbreviated ones (ROS, ORP, ePAR)
        /// show up as such in sorted lists. None and any member without a case return "None".
        /// </summary>
        public static string ToDescription(this SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.AmbientTemperature:
                    return "Ambient Temperature";
                case SensorType.AmbientHumidity:
                    return "Ambient Humidity";
                case SensorType.AmbientCo2:
                    // The label uses a Unicode subscript two, so consumers must handle non-ASCII
                    // text.
                    return "Ambient CO₂";
                case SensorType.SolutionTemperature:
                    return "Solution Temperature";
                case SensorType.SolutionPh:
                    return "Solution pH";
                case SensorType.SolutionTds:
                    return "Solution TDS";
                case SensorType.SolutionFloat:
                    return "Solution Float";
                case SensorType.LightLevel:
                    return "Light Level";
                case SensorType.BatteryLevel:
                    return "Battery Level";
                case SensorType.SoilMoisture:
                    // The Soil members all display under "Substrate" labels, with SoilMoisture
                    // shown as volumetric water content.
                    return "Substrate VWC";
                case SensorType.SoilSalinity:
                    return "Substrate Salinity";
                case SensorType.SoilTemperature:
                    return "Substrate Temperature";
                case SensorType.InputSwitch:
                    return "Input Switch";
                case SensorType.VaporPressureDeficit:
                    return "Vapor Pressure Deficit";
                case SensorType.SoilEc:
                    return "Substrate EC";
                case SensorType.Voltage:
                    return "Voltage";
                case SensorType.Amperage:
                    return "Amperage";
                case SensorType.ElectricalResistance:
                    return "Resistance";
                case SensorType.PumpAlarm:
                    return "Pump Alarm";
                case SensorType.DissolvedOxygen:
                    return "Dissolved Oxygen";
                case SensorType.FlowRate:
                    // Both flow rate types carry a parenthetical so the inline dosing and
                    // auxiliary readings have distinct labels.
                    return "Flow Rate (Inline Dosing)";
                case SensorType.AuxiliaryFlowRate:
                    return "Flow Rate (Auxiliary)";
                case SensorType.OutsideTemperature:
                    return "Outside Temperature";
                case SensorType.OutsideHumidity:
                    return "Outside Humidity";
                case SensorType.OutsideVaporPressure:
                    return "Outside Vapor Pressure";
                case SensorType.OutsideAtmosphericPressure:
                    return "Outside Atmospheric Pressure";
                case SensorType.WindDirection:
                    return "Wind Direction";
                case SensorType.WindSpeed:
                    return "Wind Speed";
                case SensorType.Par:
                    return "Par";
                case SensorType.Precipitation:
                    return "Precipitation";
                case SensorType.DifferentialPressure:
                    return "Differential Pressure";
                case SensorType.DailyLightIntegral:
                    return "Daily Light Integral";
                case SensorType.ReactiveOxygenSpecies:
                    return "ROS";
                case SensorType.ColorTemperature:
                    return "Color Temperature";
                case SensorType.LightFlicker:
                    return "Light Flicker";
                case SensorType.LeafTemperature:
                    return "Leaf Temperature";
                case SensorType.WaterPressure:
                    return "Water Pressure";
                case SensorType.OxidationReductionPotential:
                    return "ORP";
                case SensorType.EPar:
                    return "ePAR";
                case SensorType.TankLevel:
                    return "Tank Level";
                case SensorType.TankVolume:
                    return "Tank Volume";
                case SensorType.AirVelocity:
                    return "Air Velocity";
                // None shares the default branch, so an undefined cast value cannot be told apart
                // from None by its label.
                case SensorType.None:
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Labels come out in Enum.GetValues order, which sorts by underlying value rather than by
        /// label. Any member without its own case adds another "None".
        /// </summary>
        public static IList<string> GetDescriptions()
        {
            // Enum.GetValues returns every defined member, including None.
            var enumArray = Enum.GetValues(typeof(SensorType));
            var enumList = new List<string>();

            // The cast in the foreach header works because the array holds boxed SensorType
            // values.
            foreach (SensorType enumValue in enumArray)
            {
                enumList.Add(enumValue.ToDescription());
            }

            return enumList;
        }

        /// <summary>
        /// Returns the position in a fixed list grouped as environment, light, solution, tank,
        /// substrate, flow, outside, other, relays and power, for ordering sensors in that
        /// grouping. None sorts first at 0, and AmbientCo2 gives 4. A new list is built on each
        /// call and searched linearly.
        /// </summary>
        public static int GetSortId(this SensorType sensorType)
        {
            var index = new List<SensorType>()
            {
                // Environment
                SensorType.None,
                SensorType.AmbientTemperature,
                SensorType.AmbientHumidity,
                SensorType.VaporPressureDeficit,
                SensorType.AmbientCo2,
                SensorType.LeafTemperature,
                SensorType.ReactiveOxygenSpecies,

                // Light
                SensorType.LightLevel,
                SensorType.Par,
                SensorType.EPar,
                SensorType.DailyLightIntegral,
                SensorType.LightFlicker,
                SensorType.ColorTemperature,

                // Solution
                SensorType.SolutionTemperature,
                SensorType.SolutionPh,
                SensorType.SolutionTds,
                SensorType.OxidationReductionPotential,
                SensorType.DissolvedOxygen,

                // Solution Volume and Lift
                SensorType.SolutionFloat,
                SensorType.TankLevel,
                SensorType.TankVolume,

                // Substrate
                SensorType.SoilMoisture,
                SensorType.SoilEc,
                SensorType.SoilSalinity,
                SensorType.SoilTemperature,

                // Flow
                SensorType.FlowRate,
                SensorType.AuxiliaryFlowRate,
                SensorType.WaterPressure,

                // Outside
                SensorType.OutsideTemperature,
                SensorType.OutsideHumidity,
                SensorType.OutsideVaporPressure,
                SensorType.OutsideAtmosphericPressure,
                SensorType.WindDirection,
                SensorType.WindSpeed,
                SensorType.Precipitation,

                // Other
                SensorType.DifferentialPressure,
                SensorType.AirVelocity,

                // Relays
                SensorType.PumpAlarm,
                SensorType.InputSwitch,

                // Power
                SensorType.BatteryLevel,
                SensorType.Voltage,
                SensorType.Amperage,
                SensorType.ElectricalResistance
            }.IndexOf(sensorType);

            // IndexOf returns -1 for a member not in the list; int.MaxValue places it after every
            // listed type in an ascending sort.
            if (index <= -1) return int.MaxValue;

            return index;
        }

        /// <summary>
        /// Temperature, humidity and VPD return a day/night pair. Every type without a case gets an
        /// empty array, never null.
        /// </summary>
        public static IEnumerable<SetpointVariables> GetSetpointVariables(this SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.AmbientTemperature:
                    return new SetpointVariables[]
                    {
                        SetpointVariables.DayTemp,
                        SetpointVariables.NightTemp
                    };
                case SensorType.AmbientHumidity:
                    return new SetpointVariables[]
                    {
                        SetpointVariables.DayHumidity,
                        SetpointVariables.NightHumidity
                    };
                case SensorType.VaporPressureDeficit:
                    return new SetpointVariables[]
                    {
                        SetpointVariables.DayVpd,
                        SetpointVariables.NightVpd
                    };
                // Only the day CO2 variable is returned; no night CO2 variable is mapped.
                case SensorType.AmbientCo2:
                    return new SetpointVariables[]
                    {
                        SetpointVariables.DayCO2
                    };
            }

            // A fresh empty array lets callers enumerate without a null check.
            return new SetpointVariables[] {};
        }

        /// <summary>
        /// Returns id-to-label pairs with None at key 0 first and the rest ordered by label.
        /// Entries are written with the indexer, so two members with the same EnumDetails id keep
        /// the last label instead of throwing.
        /// </summary>
        public static Dictionary<int, string> GetDictionary()
        {
            var dictionary = new Dictionary<int, string>();

            // Each member becomes an EnumDetails whose Id is the key and whose Description is the
            // value.
            foreach (SensorType value in Enum.GetValues(typeof(SensorType)))
            {
                var enumDetails = new EnumDetails(value);
                dictionary[enumDetails.Id] = enumDetails.Description;
            }

            // Sorts by label text with the default string comparison. The ordering takes effect
            // when the loop below inserts pairs into the new dictionary.
            var orderedDictionary = dictionary.OrderBy(pair => pair.Value);

            // The caller's order follows the insertion order into this dictionary, which is why
            // None is added before the loop.
            var sortedDictionary = new Dictionary<int, string>();

            // Insert the 'None' option at the top
            sortedDictionary.Add(0, new EnumDetails(SensorType.None).Description);

            // Walks the pairs in label order, copying every one except key 0.
            foreach (var pair in orderedDictionary)
            {
                // Key 0 is already present from the None entry, and adding it again would throw
                // ArgumentException.
                if (pair.Key != 0)
                {
                    sortedDictionary.Add(pair.Key, pair.Value);
                }
            }

            return sortedDictionary;
        }

        /// <summary>
        /// Widens to SensorType? so both overloads share one mapping.
        /// </summary>
        public static DataPointMetric GetDataPointMetric(this SensorType metric)
        {
            return GetDataPointMetric((SensorType?)metric);
        }

        /// <summary>
        /// null returns None. Several sensor types share a metric, and None or any unlisted member
        /// maps to DataPointMetric.None.
        /// </summary>
        public static DataPointMetric GetDataPointMetric(this SensorType? metric)
        {
            if (!metric.HasValue)
            {
                return DataPointMetric.None;
            }

            switch (metric.Value)
            {
                case SensorType.AmbientTemperature:
                    return DataPointMetric.Temperature;

                case SensorType.AmbientHumidity:
                    return DataPointMetric.Humidity;

                case SensorType.VaporPressureDeficit:
                    return DataPointMetric.VaporPressureDeficit;

                case SensorType.AmbientCo2:
                    return DataPointMetric.CarbonDioxideLevel;

                case SensorType.LightLevel:
                    return DataPointMetric.LightLevel;

                // Par and EPar report under the same Par metric.
                case SensorType.Par:
                case SensorType.EPar:
                    return DataPointMetric.Par;

                case SensorType.DailyLightIntegral:
                    return DataPointMetric.DailyLightIntegral;

                // DifferentialPressure is reported as AtmosphericPressure, the same metric as
                // OutsideAtmosphericPressure.
                case SensorType.DifferentialPressure:
                    return DataPointMetric.AtmosphericPressure;

                case SensorType.AirVelocity:
                    return DataPointMetric.AirVelocity;

                case SensorType.ReactiveOxygenSpecies:
                    return DataPointMetric.ReactiveOxygenSpecies;

                case SensorType.ColorTemperature:
                    return DataPointMetric.ColorTemperature;

                case SensorType.LightFlicker:
                    return DataPointMetric.LightFlicker;

                // Leaf, ambient, outside, solution and soil temperature all report under
                // Temperature, so the metric alone cannot tell them apart.
                case SensorType.LeafTemperature:
                    return DataPointMetric.Temperature;

                case SensorType.OutsideTemperature:
                    return DataPointMetric.Temperature;

                case SensorType.OutsideHumidity:
                    return DataPointMetric.Humidity;

                case SensorType.OutsideVaporPressure:
                    return DataPointMetric.VaporPressure;

                case SensorType.OutsideAtmosphericPressure:
                    return DataPointMetric.AtmosphericPressure;

                case SensorType.WindDirection:
                    return DataPointMetric.WindDirection;

                case SensorType.WindSpeed:
                    return DataPointMetric.WindSpeed;

                case SensorType.Precipitation:
                    return DataPointMetric.Precipitation;

                case SensorType.SolutionTemperature:
                    return DataPointMetric.Temperature;

                case SensorType.SolutionPh:
                    return DataPointMetric.Acidity;

                case SensorType.SolutionTds:
                    return DataPointMetric.TotalDissolvedSolids;

                case SensorType.OxidationReductionPotential:
                    return DataPointMetric.OxidationReductionPotential;

                case SensorType.SolutionFloat:
                    return DataPointMetric.FloatLevel;

                case SensorType.TankLevel:
                    return DataPointMetric.TankLevel;

                case SensorType.TankVolume:
                    return DataPointMetric.TankVolume;

                case SensorType.DissolvedOxygen:
                    return DataPointMetric.DissolvedOxygen;

                case SensorType.FlowRate:
                    return DataPointMetric.FlowRate;
                case SensorType.AuxiliaryFlowRate:
                    return DataPointMetric.AuxiliaryFlowRate;

                // PumpAlarm shares SwitchState with InputSwitch.
                case SensorType.PumpAlarm:
                    return DataPointMetric.SwitchState;

                case SensorType.WaterPressure:
                    return DataPointMetric.WaterPressure;

                case SensorType.SoilTemperature:
                    return DataPointMetric.Temperature;

                case SensorType.SoilMoisture:
                    return DataPointMetric.WaterContent;

                // Salinity and EC both map to ElectricalConductivity.
                case SensorType.SoilSalinity:
                case SensorType.SoilEc:
                    return DataPointMetric.ElectricalConductivity;

                case SensorType.Amperage:
                    return DataPointMetric.ElectricCurrent;

                case SensorType.InputSwitch:
                    return DataPointMetric.SwitchState;

                case SensorType.BatteryLevel:
                    return DataPointMetric.BatteryLevel;

                case SensorType.Voltage:
                    return DataPointMetric.Voltage;

                case SensorType.ElectricalResistance:
                    return DataPointMetric.ElectricalResistance;

                // Reached by None and by any member without a case above.
                default:
                    return DataPointMetric.None;
            }
        }

        /// <summary>
        /// True only for the nine types listed; null and every other type give false.
        /// </summary>
        public static bool SupportsNorrorexCalibration(this SensorType? sensorType)
        {
            if (!sensorType.HasValue)
            {
                return false;
            }

            // Switching on the nullable matches its value against the constant cases; the null
            // case was already handled above.
            switch (sensorType)
            {
                case SensorType.AmbientTemperature:
                case SensorType.AmbientHumidity:
                case SensorType.AmbientCo2:
                case SensorType.SolutionTemperature:
                case SensorType.SolutionPh:
                case SensorType.SolutionTds:
                case SensorType.LightLevel:
                case SensorType.DissolvedOxygen:
                case SensorType.OxidationReductionPotential:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the default Particle.io Sensor name for the given reading type.
        /// </summary>
        /// <returns>The particle sensor default name.</returns>
        /// <param name="sensorType">Sensor type.</param>
        public static ParticleSensor GetDefaultParticleSensor(this SensorType sensorType)
        {
            // Types without a case, such as PumpAlarm, AuxiliaryFlowRate, EPar, TankLevel and
            // LeafTemperature, get ParticleSensor.None.
            switch (sensorType)
            {
                case SensorType.AmbientTemperature: return ParticleSensor.AmbientTemperature;
                case SensorType.AmbientHumidity: return ParticleSensor.AmbientHumidity;
                case SensorType.AmbientCo2: return ParticleSensor.AmbientCo2;
                case SensorType.SolutionTemperature: return ParticleSensor.SolutionTemperature;
                case SensorType.SolutionPh: return ParticleSensor.SolutionPh;
                case SensorType.SolutionTds: return ParticleSensor.SolutionTds;
                case SensorType.SolutionFloat: return ParticleSensor.SolutionFloat;
                case SensorType.LightLevel: return ParticleSensor.LightLevel;
                case SensorType.BatteryLevel: return ParticleSensor.BatteryLevel;
                // Soil moisture, soil temperature, soil EC and the input switch choose the variant
                // numbered 1 among their Particle sensors, while soil salinity uses an unnumbered
                // one.
                case SensorType.SoilMoisture: return ParticleSensor.SoilMoisture1;
                case SensorType.SoilSalinity: return ParticleSensor.SoilSalinity;
                case SensorType.SoilTemperature: return ParticleSensor.SoilTemperature1;
                case SensorType.InputSwitch: return ParticleSensor.Switch1;
                case SensorType.VaporPressureDeficit: return ParticleSensor.VaporPressureDeficit;
                case SensorType.SoilEc: return ParticleSensor.SoilEc1;
                case SensorType.Voltage: return ParticleSensor.Voltage;
                case SensorType.Amperage: return ParticleSensor.Amperage;
                case SensorType.DissolvedOxygen: return ParticleSensor.DissolvedOxygen;
                case SensorType.FlowRate: return ParticleSensor.FlowRate;
                case SensorType.OutsideTemperature: return ParticleSensor.OutsideTemperature;
                case SensorType.OutsideHumidity: return ParticleSensor.OutsideHumidity;
                case SensorType.OutsideVaporPressure: return ParticleSensor.OutsideVaporPressure;
                case SensorType.OutsideAtmosphericPressure: return ParticleSensor.OutsideAtmosphericPressure;
                case SensorType.WindDirection: return ParticleSensor.WindDirection;
                case SensorType.WindSpeed: return ParticleSensor.WindSpeed;
                case SensorType.Par: return ParticleSensor.Par;
                case SensorType.Precipitation: return ParticleSensor.Precipitation;
                // Also reached by None and by any member without a case above.
                default: return ParticleSensor.None;
            }
        }
    }
}
