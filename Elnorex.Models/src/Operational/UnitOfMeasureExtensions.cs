/*
 * Maps UnitOfMeasure values to display labels, numeric bounds, suffix text and a per-unit integer,
 * and parses labels back into units. ToDescription is the hub: GetDescriptions builds option lists
 * from it, and GetFromDescription reverses it by scanning every enum value. A round trip therefore
 * only works when both calls are given the same DataPointMetric. GetMaxRange and GetMinRange give
 * the upper and lower bound for each unit, GetSuffix gives the text appended after a value, and
 * Precision returns one integer per unit. No method keeps state of its own.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A unit that no switch names falls to each default branch: 100 as its maximum, 0 as its
    /// minimum, a null suffix, its enum name as description and 0 as precision. IsPpfd returns
    /// false for it until cases are added.
    /// </summary>
    public static class UnitOfMeasureExtensions
    {
        /// <summary>
        /// Builds the label list for one metric: the label of UnitOfMeasure.None comes first, then
        /// one label per unit that GetUnitOfMeasures yields, in that order. The list has at least
        /// one entry even when the metric yields no units, and None appears twice if that sequence
        /// itself contains None.
        /// </summary>
        public static IEnumerable<string> GetDescriptions(this DataPointMetric dataPointMetric)
        {
            var unitOfMeasures = dataPointMetric.GetUnitOfMeasures();

            // None reaches the default branch of ToDescription, so its label is its enum name.
            var descriptions = new List<string> { UnitOfMeasure.None.ToDescription(dataPointMetric) };

            foreach (var unitOfMeasure in unitOfMeasures)
            {
                // Every label uses the same metric, so for TotalDissolvedSolids PartsPerMillion
                // reads "PPM (Hanna)", and GetFromDescription maps it back only when given that
                // same metric.
                descriptions.Add(unitOfMeasure.ToDescription(dataPointMetric));
            }

            return descriptions;
        }

        /// <summary>
        /// Reverses ToDescription for the given metric. It tries every UnitOfMeasure in the
        /// ascending value order Enum.GetValues returns and returns the first whose label equals
        /// the input under ordinal, case-sensitive string equality. Example: "PPM (Hanna)" with
        /// TotalDissolvedSolids gives PartsPerMillion, but with any other metric no unit produces
        /// that text, so the result is None. Unknown text, a different case such as "ppm", and null
        /// also end up as None.
        /// </summary>
        public static UnitOfMeasure GetFromDescription(string description, DataPointMetric dataPointMetric)
        {
            foreach (UnitOfMeasure unitOfMeasure in Enum.GetValues(typeof(UnitOfMeasure)))
            {
                if (unitOfMeasure.ToDescription(dataPointMetric) == description)
                {
                    return unitOfMeasure;
                }
            }
            // None doubles as the not-found result, so a caller cannot tell an unmatched string
            // from the text "None" itself.
            return UnitOfMeasure.None;
        }

        /// <summary>
        /// Returns the upper bound for a unit; GetMinRange gives the matching lower bound, so
        /// Milliamps spans 4 to 20, pH 4 to 7 and Celsius 15 to 40. The particleSensor argument may
        /// be null and only affects EC; every other unit ignores it.
        /// </summary>
        public static decimal GetMaxRange(this UnitOfMeasure unitOfMeasure, ParticleSensor? particleSensor)
        {
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.Celsius:
                    return 40M;
                case UnitOfMeasure.Fahrenheit:
                    return 100M;
                case UnitOfMeasure.PartsPerMillion:
                    return 5000M;
                case UnitOfMeasure.PartsPerBillion:
                    return 5000M;
                case UnitOfMeasure.GallonsPerMinute:
                    return 50M;
                case UnitOfMeasure.Percentage:
                    return 100M;
                // EC is the only unit whose bound depends on the sensor: SolutionTds gives 5,
                // while null or any other sensor falls through to 15, the same value
                // DeciSiemensPerMeter gets.
                case UnitOfMeasure.EC:
                    if (particleSensor == ParticleSensor.SolutionTds)
                    {
                        return 5M;
                    }
                    return 15M;
                case UnitOfMeasure.DeciSiemensPerMeter:
                    return 15M;
                case UnitOfMeasure.Lux:
                    return 150000M;
                case UnitOfMeasure.kPa:
                    return 2M;
                case UnitOfMeasure.Millibars:
                    return 20M;
                case UnitOfMeasure.Volts:
                    return 10M;
                case UnitOfMeasure.Amperes:
                    return 100M;
                case UnitOfMeasure.Milliamps:
                    return 20M;
                case UnitOfMeasure.Ohms:
                    return 100000M;
                case UnitOfMeasure.Angle:
                    return 360M;
                case UnitOfMeasure.MetersPerSecond:
                    return 20M;
                case UnitOfMeasure.FeetPerMinute:
                    return 5000M;
                // All ten PPFD members share one bound of 1000, the same group IsPpfd tests;
                // MolesPerSquareMeterPerDay has a case of its own.
                case UnitOfMeasure.PPFD:
                case UnitOfMeasure.PPFD_NaturalDaylight6500K:
                case UnitOfMeasure.PPFD_HalogenLamp3000K:
                case UnitOfMeasure.PPFD_HighCriLed6500K:
                case UnitOfMeasure.PPFD_HighCriLed4000K:
                case UnitOfMeasure.PPFD_HighCriLed3000K:
                case UnitOfMeasure.PPFD_LowCriLed6500K:
                case UnitOfMeasure.PPFD_LowCriLed3500K:
                case UnitOfMeasure.PPFD_Hps2000K:
                case UnitOfMeasure.PPFD_Cmh3000K:
                    return 1000M;
                case UnitOfMeasure.MolesPerSquareMeterPerDay:
                    return 75M;
                case UnitOfMeasure.MillimetersPerHour:
                    return 50M;
                case UnitOfMeasure.InchesOfWater:
                    return 20M;
                case UnitOfMeasure.pH:
                    return 7M;
                case UnitOfMeasure.HighLow:
                case UnitOfMeasure.OnOff:
                    return 1M;
                case UnitOfMeasure.MicroSiemensPerCentimeter:
                    return 100000M;
                case UnitOfMeasure.WattsPerSquareMeter:
                    return 500M;
                case UnitOfMeasure.DegreesKelvin:
                    return 15000M;
                case UnitOfMeasure.Hertz:
                    return 200M;
                case UnitOfMeasure.MilliVolts:
                    return 1000M;
                case UnitOfMeasure.PoundsPerSquareInch:
                    return 500M;
                case UnitOfMeasure.Bars:
                    return 50M;
                case UnitOfMeasure.LitersPerMinute:
                    return 200M;
                case UnitOfMeasure.CubicMetersPerMinute:
                    return 0.25M;
                case UnitOfMeasure.Gallons:
                    return 100M;
                case UnitOfMeasure.Liters:
                    return 500M;
                case UnitOfMeasure.GallonsPerHour:
                    return 50M;
                case UnitOfMeasure.LitersPerHour:
                    return 200M;
                case UnitOfMeasure.Inches:
                    return 100M;
                case UnitOfMeasure.Meters:
                    return 3M;
                case UnitOfMeasure.MilesPerHour:
                    return 100M;
                case UnitOfMeasure.KilometersPerHour:
                    return 75M;
                case UnitOfMeasure.MilligramsPerLiter:
                    return 25M;
                // Any unit not listed, None included, gets 100. WattsPerSquareMeter is listed with
                // 500, but its lower bound comes from the default branch of GetMinRange.
                default:
                    return 100M;
            }
        }

        /// <summary>
        /// Returns the lower bound for a unit. Only Celsius (15), Fahrenheit (60), Milliamps (4)
        /// and pH (4) are above zero; every other branch, listed or not, returns 0. Unlike
        /// GetMaxRange it takes no sensor, so EC starts at 0 whichever sensor is in use.
        /// </summary>
        public static decimal GetMinRange(this UnitOfMeasure unitOfMeasure)
        {
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.Celsius:
                    return 15M;
                case UnitOfMeasure.Fahrenheit:
                    return 60M;
                case UnitOfMeasure.PartsPerMillion:
                    return 0M;
                case UnitOfMeasure.PartsPerBillion:
                    return 0M;
                case UnitOfMeasure.GallonsPerMinute:
                    return 0M;
                case UnitOfMeasure.Percentage:
                    return 0M;
                case UnitOfMeasure.EC:
                    return 0M;
                case UnitOfMeasure.Lux:
                    return 0M;
                case UnitOfMeasure.kPa:
                    return 0M;
                case UnitOfMeasure.Millibars:
                    return 0M;
                case UnitOfMeasure.Volts:
                    return 0M;
                case UnitOfMeasure.Amperes:
                    return 0M;
                case UnitOfMeasure.Milliamps:
                    return 4M;
                case UnitOfMeasure.Ohms:
                    return 0M;
                case UnitOfMeasure.Angle:
                    return 0M;
                case UnitOfMeasure.MetersPerSecond:
                case UnitOfMeasure.FeetPerMinute:
                    // The int literal 0 converts implicitly to decimal, so these branches return
                    // the same value as 0M.
                    return 0;
                case UnitOfMeasure.PPFD:
                case UnitOfMeasure.PPFD_NaturalDaylight6500K:
                case UnitOfMeasure.PPFD_HalogenLamp3000K:
                case UnitOfMeasure.PPFD_HighCriLed6500K:
                case UnitOfMeasure.PPFD_HighCriLed4000K:
                case UnitOfMeasure.PPFD_HighCriLed3000K:
                case UnitOfMeasure.PPFD_LowCriLed6500K:
                case UnitOfMeasure.PPFD_LowCriLed3500K:
                case UnitOfMeasure.PPFD_Hps2000K:
                case UnitOfMeasure.PPFD_Cmh3000K:
                case UnitOfMeasure.MolesPerSquareMeterPerDay:
                    return 0;
                case UnitOfMeasure.MillimetersPerHour:
                    return 0;
                case UnitOfMeasure.InchesOfWater:
                    return 0;
                case UnitOfMeasure.pH:
                    return 4M;
                case UnitOfMeasure.HighLow:
                case UnitOfMeasure.OnOff:
                    return 0;
                // These units are stacked onto the default label and take its 0, the same result
                // they would get if they were unlisted.
                case UnitOfMeasure.DeciSiemensPerMeter:
                case UnitOfMeasure.MicroSiemensPerCentimeter:
                case UnitOfMeasure.DegreesKelvin:
                case UnitOfMeasure.Hertz:
                case UnitOfMeasure.MilliVolts:
                case UnitOfMeasure.PoundsPerSquareInch:
                case UnitOfMeasure.Bars:
                default:
                    return 0M;
            }
        }

        /// <summary>
        /// Returns the text appended after a formatted value. Most suffixes begin with a space,
        /// while Percentage, Angle and Meters attach directly, so 12.5 Celsius renders as "12.5 °C"
        /// but 40 Percentage as "40%".
        /// </summary>
        public static string GetSuffix(this UnitOfMeasure unitOfMeasure)
        {
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.Celsius:
                    return " °C";
                case UnitOfMeasure.Fahrenheit:
                    return " °F";
                case UnitOfMeasure.PartsPerMillion:
                    return " ppm";
                case UnitOfMeasure.PartsPerBillion:
                    return " ppb";
                case UnitOfMeasure.GallonsPerMinute:
                    return " gpm";
                case UnitOfMeasure.Percentage:
                    return "%";
                case UnitOfMeasure.EC:
                    return " EC";
                case UnitOfMeasure.Lux:
                    return " lux";
                case UnitOfMeasure.kPa:
                    return " kPa";
                case UnitOfMeasure.Millibars:
                    return " mbar";
                case UnitOfMeasure.Volts:
                    return " V";
                case UnitOfMeasure.Amperes:
                    return " A";
                case UnitOfMeasure.Milliamps:
                    return " mA";
                case UnitOfMeasure.Ohms:
                    return " Ω";
                case UnitOfMeasure.Angle:
                    return "°";
                case UnitOfMeasure.MetersPerSecond:
                    return " m/s";
                case UnitOfMeasure.FeetPerMinute:
                    return " ft/min";
                case UnitOfMeasure.PPFD:
                case UnitOfMeasure.PPFD_NaturalDaylight6500K:
                case UnitOfMeasure.PPFD_HalogenLamp3000K:
                case UnitOfMeasure.PPFD_HighCriLed6500K:
                case UnitOfMeasure.PPFD_HighCriLed4000K:
                case UnitOfMeasure.PPFD_HighCriLed3000K:
                case UnitOfMeasure.PPFD_LowCriLed6500K:
                case UnitOfMeasure.PPFD_LowCriLed3500K:
                case UnitOfMeasure.PPFD_Hps2000K:
                case UnitOfMeasure.PPFD_Cmh3000K:
                    return " μmol/m²/s";
                case UnitOfMeasure.MolesPerSquareMeterPerDay:
                    return " mol/m²/d";
                case UnitOfMeasure.MillimetersPerHour:
                    return " mm/hr";
                case UnitOfMeasure.InchesOfWater:
                    return " in. WC";
                case UnitOfMeasure.DeciSiemensPerMeter:
                    return " dS/m";
                case UnitOfMeasure.MicroSiemensPerCentimeter:
                    return " μS/cm";
                case UnitOfMeasure.DegreesKelvin:
                    return " °K";
                case UnitOfMeasure.Hertz:
                    return " Hz";
                case UnitOfMeasure.MilliVolts:
                    return " mV";
                case UnitOfMeasure.PoundsPerSquareInch:
                    return " PSI";
                case UnitOfMeasure.Bars:
                    return " BAR";
                case UnitOfMeasure.LitersPerMinute:
                    return " lpm";
                case UnitOfMeasure.CubicMetersPerMinute:
                    return " m³/m";
                case UnitOfMeasure.Gallons:
                    return " gal";
                case UnitOfMeasure.Liters:
                    return " L";
                case UnitOfMeasure.GallonsPerHour:
                    return " gal/hr";
                case UnitOfMeasure.LitersPerHour:
                    return " L/hr";
                case UnitOfMeasure.Inches:
                    return " in.";
                case UnitOfMeasure.Meters:
                    return "m";
                case UnitOfMeasure.MilesPerHour:
                    return " mph";
                case UnitOfMeasure.KilometersPerHour:
                    return " kph";
                case UnitOfMeasure.MilligramsPerLiter:
                    return " mg/L";
                // None, HighLow, OnOff, pH, WattsPerSquareMeter and any other unlisted unit get
                // null. C# string concatenation treats null as empty, so "6.5" plus the suffix
                // stays "6.5" for pH. Calling a method on the returned value throws a
                // NullReferenceException instead.
                default:
                    return null;
            }
        }

        /// <summary>
        /// True for exactly the ten PPFD members listed together in GetMaxRange, GetSuffix and
        /// Precision; MolesPerSquareMeterPerDay is not included. A new PPFD variant must be added
        /// here and to those switches to be handled alike.
        /// </summary>
        public static bool IsPpfd(this UnitOfMeasure unitOfMeasure)
        {
            return unitOfMeasure == UnitOfMeasure.PPFD
                || unitOfMeasure == UnitOfMeasure.PPFD_NaturalDaylight6500K
                || unitOfMeasure == UnitOfMeasure.PPFD_HalogenLamp3000K
                || unitOfMeasure == UnitOfMeasure.PPFD_HighCriLed6500K
                || unitOfMeasure == UnitOfMeasure.PPFD_HighCriLed4000K
                || unitOfMeasure == UnitOfMeasure.PPFD_HighCriLed3000K
                || unitOfMeasure == UnitOfMeasure.PPFD_LowCriLed6500K
                || unitOfMeasure == UnitOfMeasure.PPFD_LowCriLed3500K
                || unitOfMeasure == UnitOfMeasure.PPFD_Hps2000K
                || unitOfMeasure == UnitOfMeasure.PPFD_Cmh3000K;
        }

        /// <summary>
        /// Returns the human-readable label that GetDescriptions lists and GetFromDescription
        /// matches against. Only PartsPerMillion varies with the metric, and the default metric of
        /// None gives the plain label. Changing any returned string changes which text
        /// GetFromDescription maps back to a unit.
        /// </summary>
        public static string ToDescription(this UnitOfMeasure unitOfMeasure, DataPointMetric dataPointMetric = DataPointMetric.None)
        {
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.PartsPerMillion:
                    // TotalDissolvedSolids is the only metric that changes a label, so
                    // PartsPerMillion has two labels and parsing must be given the metric to
                    // recognise the "PPM (Hanna)" form.
                    if (dataPointMetric == DataPointMetric.TotalDissolvedSolids)
                    {
                        return "PPM (Hanna)";
                    }
                    return "PPM";
                case UnitOfMeasure.PartsPerBillion:
                    return "PPB";
                case UnitOfMeasure.HighLow:
                    return "High/Low";
                case UnitOfMeasure.OnOff:
                    return "On/Off";
                case UnitOfMeasure.GallonsPerMinute:
                    return "gal/min";
                case UnitOfMeasure.MetersPerSecond:
                    return "m/s";
                case UnitOfMeasure.MillimetersPerHour:
                    return "mm/hr";
                case UnitOfMeasure.PPFD_NaturalDaylight6500K:
                    return "PPFD (Natural Daylight)";
                case UnitOfMeasure.PPFD_HalogenLamp3000K:
                    return "PPFD (Halogen Lamp 3000K)";
                case UnitOfMeasure.PPFD_HighCriLed6500K:
                    return "PPFD (High CRI LED 6500K)";
                case UnitOfMeasure.PPFD_HighCriLed4000K:
                    return "PPFD (High CRI LED 4000K)";
                case UnitOfMeasure.PPFD_HighCriLed3000K:
                    return "PPFD (High CRI LED 3000K)";
                case UnitOfMeasure.PPFD_LowCriLed6500K:
                    return "PPFD (Low CRI LED 6500K)";
                case UnitOfMeasure.PPFD_LowCriLed3500K:
                    return "PPFD (Low CRI LED 3500K)";
                case UnitOfMeasure.PPFD_Hps2000K:
                    return "PPFD (HPS 2000K)";
                case UnitOfMeasure.PPFD_Cmh3000K:
                    return "PPFD (CMH 3000K)";
                case UnitOfMeasure.WattsPerSquareMeter:
                    return "W/m²";
                case UnitOfMeasure.DegreesKelvin:
                    return "Kelvin";
                case UnitOfMeasure.Hertz:
                    return "Hz";
                case UnitOfMeasure.MilliVolts:
                    return "mV";
                case UnitOfMeasure.PoundsPerSquareInch:
                    return "PSI";
                case UnitOfMeasure.Bars:
                    return "BAR";
                case UnitOfMeasure.LitersPerMinute:
                    return "L/min";
                case UnitOfMeasure.CubicMetersPerMinute:
                    return "m³/min";
                case UnitOfMeasure.Gallons:
                    return "gal";
                case UnitOfMeasure.Liters:
                    return "L";
                case UnitOfMeasure.GallonsPerHour:
                    return "gal/hr";
                case UnitOfMeasure.LitersPerHour:
                    return "L/hr";
                case UnitOfMeasure.Inches:
                    return "Inches";
                case UnitOfMeasure.Meters:
                    return "Meters";
                case UnitOfMeasure.MilesPerHour:
                    return "mph";
                case UnitOfMeasure.KilometersPerHour:
                    return "kph";
                case UnitOfMeasure.MilligramsPerLiter:
                    return "mg/L";
                case UnitOfMeasure.FeetPerMinute:
                    return "ft/min";
                // Unlisted units use their enum member name, so Celsius reads "Celsius", PPFD
                // "PPFD" and EC "EC"; renaming such a member changes its label and what
                // GetFromDescription accepts.
                default:
                    return unitOfMeasure.ToString();
            }
        }

        /// <summary>
        /// Lets a nullable unit be queried directly: null is treated as None, which reaches the
        /// default branch of the overload below and yields 0.
        /// </summary>
        public static int Precision(this UnitOfMeasure? unitOfMeasure)
        {
            return (unitOfMeasure ?? UnitOfMeasure.None).Precision();
        }

        /// <summary>
        /// Returns a small integer per unit, mostly 0 to 2. For example, EC, kPa, pH,
        /// DeciSiemensPerMeter and MicroSiemensPerCentimeter return 2, Celsius returns 1 and
        /// PartsPerMillion returns 0.
        /// </summary>
        public static int Precision(this UnitOfMeasure unitOfMeasure)
        {
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.Celsius:
                    return 1;
                case UnitOfMeasure.Fahrenheit:
                    return 1;
                case UnitOfMeasure.PartsPerMillion:
                    return 0;
                case UnitOfMeasure.PartsPerBillion:
                    return 0;
                case UnitOfMeasure.GallonsPerMinute:
                    return 1;
                case UnitOfMeasure.Percentage:
                    return 0;
                case UnitOfMeasure.EC:
                    return 2;
                case UnitOfMeasure.Lux:
                    return 0;
                case UnitOfMeasure.kPa:
                    return 2;
                case UnitOfMeasure.Millibars:
                    return 1;
                case UnitOfMeasure.Volts:
                    return 1;
                case UnitOfMeasure.Amperes:
                    return 1;
                case UnitOfMeasure.Milliamps:
                    return 1;
                case UnitOfMeasure.Ohms:
                    return 0;
                case UnitOfMeasure.Angle:
                    return 0;
                case UnitOfMeasure.MetersPerSecond:
                    return 1;
                case UnitOfMeasure.FeetPerMinute:
                    return 0;
                case UnitOfMeasure.PPFD:
                case UnitOfMeasure.PPFD_NaturalDaylight6500K:
                case UnitOfMeasure.PPFD_HalogenLamp3000K:
                case UnitOfMeasure.PPFD_HighCriLed6500K:
                case UnitOfMeasure.PPFD_HighCriLed4000K:
                case UnitOfMeasure.PPFD_HighCriLed3000K:
                case UnitOfMeasure.PPFD_LowCriLed6500K:
                case UnitOfMeasure.PPFD_LowCriLed3500K:
                case UnitOfMeasure.PPFD_Hps2000K:
                case UnitOfMeasure.PPFD_Cmh3000K:
                case UnitOfMeasure.MolesPerSquareMeterPerDay:
                    return 0;
                case UnitOfMeasure.MillimetersPerHour:
                    return 1;
                case UnitOfMeasure.InchesOfWater:
                    return 1;
                case UnitOfMeasure.pH:
                    return 2;
                case UnitOfMeasure.HighLow:
                case UnitOfMeasure.OnOff:
                    return 0;
                case UnitOfMeasure.DeciSiemensPerMeter:
                case UnitOfMeasure.MicroSiemensPerCentimeter:
                    return 2;
                case UnitOfMeasure.DegreesKelvin:
                    return 1;
                case UnitOfMeasure.Hertz:
                    return 0;
                case UnitOfMeasure.MilliVolts:
                    return 0;
                case UnitOfMeasure.PoundsPerSquareInch:
                case UnitOfMeasure.Bars:
                    return 1;
                // CubicMetersPerMinute is the only unit returning 4, alongside its unusually small
                // upper bound of 0.25 from GetMaxRange.
                case UnitOfMeasure.CubicMetersPerMinute:
                    return 4;
                // Anything unlisted returns 0. That includes None and units such as
                // LitersPerMinute and Gallons, which do have their own bounds and suffixes.
                default:
                    return 0;
            }
        }
    }
}
