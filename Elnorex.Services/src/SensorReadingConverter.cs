/*
 * Converts sensor and calibration readings between the units they are stored in and the display
 * units held in four mutable preference properties, and maps sensors, metrics and setpoint options
 * to units, suffixes, ranges and step sizes. A sensor reading is resolved to a display unit by
 * GetUnitOfMeasureForParticleSensor and converted from Fahrenheit, ppm, kPa or lux. A calibrated
 * reading is instead matched on its recorded unit and metric against the preferences.
 * GetUnconvertedValue overloads run nearly the same branches in the opposite direction. All
 * arithmetic ends in small static helpers that round temperatures and EC/PPM values, so results
 * from any instance depend on the preferences it holds at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    /// <summary>
    /// Converts particle sensor values from CELSIUS / FAHRENHEIT or any other conversions needed for display
    /// </summary>
    public class SensorReadingConverter : ISensorReadingConverter
    {
        /// <summary>
        /// The four display-unit preferences are read by the conversion, suffix, range and
        /// unit-lookup methods below. They have public setters and are also rewritten by
        /// SetUnitsFromQuerystring, so changing one changes later results from this instance.
        /// </summary>
        public UnitOfMeasure TemperatureUnitOfMeasure { get; set; }
        public UnitOfMeasure TdsUnitOfMeasure { get; set; }
        public UnitOfMeasure VpdUnitOfMeasure { get; set; }
        public UnitOfMeasure LightLevelUnitOfMeasure { get; set; }

        /// <summary>
        /// Fixed ratio of 500 ppm per EC unit, shared by getPpmFromEc and getEcFromPpm; changing it
        /// shifts every TDS conversion in both directions.
        /// </summary>
        private const int _ppmPerEc = 500;
        /// <summary>
        /// Five-decimal approximation of e that GetVpd raises with Math.Pow, so its results can
        /// differ from Math.Exp in low-order digits.
        /// </summary>
        private const double EulerNumber = 2.71828;

        /// <summary>
        /// With the default preferences (Fahrenheit, ppm, kPa, lux), every sensor-path conversion
        /// returns its input unchanged. Light readings also pass through, because getPpfdFromLux
        /// falls to its default case for Lux.
        /// </summary>
        public SensorReadingConverter(
            UnitOfMeasure temperatureUnitOfMeasure = UnitOfMeasure.Fahrenheit,
            UnitOfMeasure tdsUnitOfMeasure = UnitOfMeasure.ParticlesPerMillion,
            UnitOfMeasure vpdUnitOfMeasure = UnitOfMeasure.Kpa,
            UnitOfMeasure lightLevelUnitOfMeasure = UnitOfMeasure.Lux)
        {
            this.TemperatureUnitOfMeasure = temperatureUnitOfMeasure;
            this.TdsUnitOfMeasure = tdsUnitOfMeasure;
            this.VpdUnitOfMeasure = vpdUnitOfMeasure;
            this.LightLevelUnitOfMeasure = lightLevelUnitOfMeasure;
        }

        /// <summary>
        /// Returns the unit a recorded value ends up in after the calibration overload of
        /// GetConvertedValue converts it; unmatched pairs return the input. Temperature pairs are
        /// checked before the metric, so a Fahrenheit unit becomes Celsius under a Celsius
        /// preference whatever metric is passed. Example: Kpa with VaporPressureDifficit and a
        /// Millibars preference returns Millibars.
        /// </summary>
        public UnitOfMeasure GetConvertedUnitOfMeasure(UnitOfMeasure unitOfMeasure, DataPointMetric dataPointMetric)
        {
            // Temperature: Fahrenheit = Celsius
            if (unitOfMeasure == UnitOfMeasure.Fahrenheit && TemperatureUnitOfMeasure == UnitOfMeasure.Celsius)
            {
                return TemperatureUnitOfMeasure;
            }
            else if (unitOfMeasure == UnitOfMeasure.Celsius && TemperatureUnitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                return TemperatureUnitOfMeasure;
            }

            // VPD: Kpa = Millibars
            if (dataPointMetric == DataPointMetric.VaporPressureDifficit)
            {
                if (unitOfMeasure == UnitOfMeasure.Kpa && VpdUnitOfMeasure == UnitOfMeasure.Millibars)
                {
                    return VpdUnitOfMeasure;
                }
                else if (unitOfMeasure == UnitOfMeasure.Millibars && VpdUnitOfMeasure == UnitOfMeasure.Kpa)
                {
                    return VpdUnitOfMeasure;
                }
            }

            // TDS: PPM = EC
            if (dataPointMetric == DataPointMetric.TotalDissolvedSolids)
            {
                // For TDS only the ppm/EC pair swaps. A MicrosiemensPerCentimeter preference
                // matches neither branch here, so the recorded unit is returned.
                if (unitOfMeasure == UnitOfMeasure.ElectricalConductivity && TdsUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion)
                {
                    return TdsUnitOfMeasure;
                }
                else if (unitOfMeasure == UnitOfMeasure.ParticlesPerMillion && TdsUnitOfMeasure == UnitOfMeasure.ElectricalConductivity)
                {
                    return TdsUnitOfMeasure;
                }
            }

            // Light Level: PPFD = LUX
            if (dataPointMetric == DataPointMetric.LightLevel && unitOfMeasure == UnitOfMeasure.Lux)
            {
                // Any Lux light reading reports the light preference, even when that preference is
                // Lux itself, in which case the result equals the input.
                return LightLevelUnitOfMeasure;
            }

            // Return previous unit of measure
            return unitOfMeasure;
        }

        public decimal GetConvertedValue(decimal value, ParticleSensor particleSensor, bool useDelta = false)
        {
            // Discards the resolved unit; callers that also need the display unit, for example to
            // pick a suffix, use the out overload.
            return GetConvertedValue(value, particleSensor, out _, useDelta);
        }

        public decimal GetConvertedValue(decimal value, BacnetDevice bacnetDevice, bool useDelta = false)
        {
            // A device with no unit is treated as UnitOfMeasure.None. None matches no branch in
            // the calibration overload, so the value comes back unchanged.
            return GetConvertedValue(value, bacnetDevice.UnitOfMeasure ?? UnitOfMeasure.None, bacnetDevice.DataPointMetric, out _, useDelta);
        }

        public decimal GetConvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric)
        {
            // useDelta takes its default of false here, so temperature calibrations are converted
            // as absolute readings, not as differences.
            return GetConvertedValue(value, calibrationUnitOfMeasure, calibrationDataPointMetric, out _);
        }

        /// <summary>
        /// Sensor path: the stored value is treated as Fahrenheit, ppm, kPa or lux. It is converted
        /// only when the sensor's display unit is Celsius, EC, Millibars or a light unit. The out
        /// unit is the display unit even when the value is returned unchanged. Example: a
        /// temperature sensor under a Celsius preference turns 77 into 25.00.
        /// </summary>
        public decimal GetConvertedValue(decimal value, ParticleSensor particleSensor, out UnitOfMeasure unitOfMeasure, bool useDelta = false)
        {
            unitOfMeasure = GetUnitOfMeasureForParticleSensor(particleSensor);

            if (particleSensor.IsTemperatureSensor() && unitOfMeasure == UnitOfMeasure.Celsius)
            {
                // useDelta picks the offset-free formula for temperature differences. A delta of 9
                // becomes 5.00, whereas the absolute formula would give (9 - 32) * 5 / 9 = -12.78.
                return useDelta ? getCelsiusFromFahrenheitIntercept(value) : getCelsiusFromFahrenheit(value);
            }
            else if (particleSensor == ParticleSensor.TotalDissolvedSolid && unitOfMeasure == UnitOfMeasure.ElectricalConductivity)
            {
                // Example: 1250 ppm becomes 1250 / 500 = 2.50 EC.
                return getEcFromPpm(value);
            }
            else if (particleSensor == ParticleSensor.VaporPressureDifficit && unitOfMeasure == UnitOfMeasure.Millibars)
            {
                // Example: 1.35 kPa becomes 13.5 mbar.
                return getMillibarsFromKpa(value);
            }
            else if (particleSensor == ParticleSensor.LightLevel)
            {
                // Light sensors always reach getPpfdFromLux, whatever the preference. With Lux, or
                // any unit missing from its switch, the default case returns the value unchanged.
                // With LyonLED450W, 20000 lux becomes 330.
                return getPpfdFromLux(value, unitOfMeasure);
            }

            return value;
        }

        /// <summary>
        /// Calibration path: the recorded unit and metric describe the input value, which is
        /// converted to the matching preference. The out unit is that preference when a branch
        /// fires, otherwise the recorded unit. Temperature is matched on units alone, before any
        /// metric check. VPD, TDS and light conversions need both the metric and the unit pair to
        /// match.
        /// </summary>
        public decimal GetConvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, out UnitOfMeasure unitOfMeasure, bool useDelta = false)
        {
            if (calibrationUnitOfMeasure == UnitOfMeasure.Celsius && TemperatureUnitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                unitOfMeasure = TemperatureUnitOfMeasure;
                // Example: 25 Celsius under a Fahrenheit preference becomes 77.00; with useDelta,
                // a difference of 5 becomes 9.00.
                return useDelta ? getFahrenheitFromCelsiusIntercept(value) : getFahrenheitFromCelsius(value);
            }
            else if (calibrationUnitOfMeasure == UnitOfMeasure.Fahrenheit && TemperatureUnitOfMeasure == UnitOfMeasure.Celsius)
            {
                unitOfMeasure = TemperatureUnitOfMeasure;
                return useDelta ? getCelsiusFromFahrenheitIntercept(value) : getCelsiusFromFahrenheit(value);
            }
            else if (calibrationDataPointMetric == DataPointMetric.VaporPressureDifficit)
            {
                if (calibrationUnitOfMeasure == UnitOfMeasure.Kpa && VpdUnitOfMeasure == UnitOfMeasure.Millibars)
                {
                    unitOfMeasure = VpdUnitOfMeasure;
                    return getMillibarsFromKpa(value);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.Millibars && VpdUnitOfMeasure == UnitOfMeasure.Kpa)
                {
                    unitOfMeasure = VpdUnitOfMeasure;
                    // Example: 12 mbar becomes 1.2 kPa.
                    return getKpaFromMillibars(value);
                }
            }
            else if (calibrationDataPointMetric == DataPointMetric.TotalDissolvedSolids)
            {
                if (calibrationUnitOfMeasure == UnitOfMeasure.ElectricalConductivity && TdsUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion)
                {
                    unitOfMeasure = TdsUnitOfMeasure;
                    // Example: 1.8 EC becomes 900 ppm.
                    return getPpmFromEc(value);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion && TdsUnitOfMeasure == UnitOfMeasure.ElectricalConductivity)
                {
                    unitOfMeasure = TdsUnitOfMeasure;
                    return getEcFromPpm(value);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion && TdsUnitOfMeasure == UnitOfMeasure.MicrosiemensPerCentimeter)
                {
                    unitOfMeasure = TdsUnitOfMeasure;
                    // The microsiemens preference reuses the EC formula scaled by 1000. Because EC
                    // is rounded to two places first, 1234 ppm gives 2.47 and then 2470, not 2468.
                    return getEcFromPpm(value) * 1000;
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.MicrosiemensPerCentimeter && TdsUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion)
                {
                    unitOfMeasure = TdsUnitOfMeasure;
                    // Example: 2000 uS/cm is divided to 2 EC, then multiplied to 1000 ppm.
                    return getPpmFromEc(value / 1000);
                }
            }
            else if (calibrationDataPointMetric == DataPointMetric.LightLevel && calibrationUnitOfMeasure == UnitOfMeasure.Lux && LightLevelUnitOfMeasure != UnitOfMeasure.Lux)
            {
                // Only lux recordings convert, and only when the preference is not Lux. A
                // preference absent from getPpfdFromLux's switch is still reported as the unit
                // while the value stays unchanged.
                unitOfMeasure = LightLevelUnitOfMeasure;
                return getPpfdFromLux(value, unitOfMeasure);
            }


            // Every path must assign the out unit. When no branch fired, the recorded unit is
            // reported so callers label the value with its own unit.
            unitOfMeasure = calibrationUnitOfMeasure;

            // Return previous value
            return value;
        }

        public decimal? GetConvertedValue(decimal? value, ParticleSensor particleSensor, UnitOfMeasure? calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, bool useDelta = false)
        {
            return GetConvertedValue(value, particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric, out _, useDelta);
        }
        /// <summary>
        /// A recorded calibration unit takes precedence over the sensor mapping. A null value
        /// returns null, with the recorded unit when one exists, or otherwise with the sensor's
        /// display unit.
        /// </summary>
        public decimal? GetConvertedValue(decimal? value, ParticleSensor particleSensor, UnitOfMeasure? calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, out UnitOfMeasure unitOfMeasure, bool useDelta = false)
        {
            if (calibrationUnitOfMeasure.HasValue)
            {
                // Assigned first because out parameters must be set before returning null; when
                // value is non-null the inner call overwrites it with the converted unit.
                unitOfMeasure = calibrationUnitOfMeasure.Value;

                return value == null ? (decimal?)null : GetConvertedValue(value.Value, calibrationUnitOfMeasure.Value, calibrationDataPointMetric, out unitOfMeasure, useDelta);
            }

            if (value == null)
            {
                unitOfMeasure = GetUnitOfMeasureForParticleSensor(particleSensor);
                return null;
            }

            return GetConvertedValue(value.Value, particleSensor, out unitOfMeasure, useDelta);
        }

        /// <summary>
        /// One-way conversion that only applies Fahrenheit to Celsius, kPa to mbar, ppm to EC and
        /// lux to the light preference; the reverse pairs pass through. The temperature check
        /// ignores the metric. The return type is nullable, but a value is returned on every path.
        /// </summary>
        public decimal? GetGroupedConvertedValue(decimal value, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric)
        {
            if (unitOfMeasure == UnitOfMeasure.Fahrenheit && TemperatureUnitOfMeasure == UnitOfMeasure.Celsius)
            {
                 return  getCelsiusFromFahrenheit(value);
            }
            else if (dataPointMetric == DataPointMetric.VaporPressureDifficit && unitOfMeasure == UnitOfMeasure.Kpa && VpdUnitOfMeasure == UnitOfMeasure.Millibars)
            {
                return getMillibarsFromKpa(value);
            }
            else if (dataPointMetric == DataPointMetric.TotalDissolvedSolids && unitOfMeasure == UnitOfMeasure.ParticlesPerMillion && TdsUnitOfMeasure == UnitOfMeasure.ElectricalConductivity)
            {
                return getEcFromPpm(value);
            }
            else if (dataPointMetric == DataPointMetric.LightLevel && (unitOfMeasure == null || unitOfMeasure == UnitOfMeasure.Lux) && LightLevelUnitOfMeasure != UnitOfMeasure.Lux)
            {
                // A null unit counts as lux here, so light readings without a recorded unit are
                // still converted to the preference.
                return getPpfdFromLux(value, LightLevelUnitOfMeasure);
            }

            return value;
        }

        /// <summary>
        /// Converts between two explicit units without reading the preferences. Temperature is
        /// matched by the unit pair alone; VPD and TDS need the matching metric; light converts
        /// only from Lux. Any other combination returns the value unchanged.
        /// </summary>
        public decimal? GetConvertedValue(decimal value, UnitOfMeasure fromUoM, UnitOfMeasure toUoM, DataPointMetric? dataPointMetric)
        {
            if (fromUoM == UnitOfMeasure.Celsius && toUoM == UnitOfMeasure.Fahrenheit)
            {
                return getFahrenheitFromCelsius(value);
            }
            else if (fromUoM == UnitOfMeasure.Fahrenheit && toUoM == UnitOfMeasure.Celsius)
            {
                return getCelsiusFromFahrenheit(value);
            }
            else if (dataPointMetric == DataPointMetric.VaporPressureDifficit)
            {
                if (fromUoM == UnitOfMeasure.Kpa && toUoM == UnitOfMeasure.Millibars)
                {
                    return getMillibarsFromKpa(value);
                }
                else if (fromUoM == UnitOfMeasure.Millibars && toUoM == UnitOfMeasure.Kpa)
                {
                    return getKpaFromMillibars(value);
                }
            }
            else if (dataPointMetric == DataPointMetric.TotalDissolvedSolids)
            {
                if (fromUoM == UnitOfMeasure.ElectricalConductivity && toUoM == UnitOfMeasure.ParticlesPerMillion)
                {
                    return getPpmFromEc(value);
                }
                else if (fromUoM == UnitOfMeasure.ParticlesPerMillion && toUoM == UnitOfMeasure.ElectricalConductivity)
                {
                    return getEcFromPpm(value);
                }
            }
            else if (dataPointMetric == DataPointMetric.LightLevel && fromUoM == UnitOfMeasure.Lux && toUoM != UnitOfMeasure.Lux)
            {
                return getPpfdFromLux(value, toUoM);
            }

            return value;
        }

        /// <summary>
        /// Sensors whose unit follows a preference resolve through
        /// GetUnitOfMeasureForParticleSensor; the rest map to a fixed unit whose suffix comes from
        /// the UnitOfMeasure extension. Unlisted sensors return null. GetMinRange and GetMaxRange
        /// repeat these case groups, so a new sensor needs the same entry in all three switches.
        /// </summary>
        public string GetSuffix(ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.Temperature:
                case ParticleSensor.Illuminance:
                case ParticleSensor.DewPoint:
                case ParticleSensor.TotalDissolvedSolid:
                case ParticleSensor.LightLevel:
                case ParticleSensor.ReservoirWaterTemp:
                case ParticleSensor.VaporPressureDifficit:
                case ParticleSensor.TemperatureSensor1:
                case ParticleSensor.TemperatureSensor2:
                case ParticleSensor.TemperatureSensor3:
                case ParticleSensor.TemperatureSensor4:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.WaterTemperature:
                case ParticleSensor.LeafTemperature:
                    // Illuminance sits in this group, but GetUnitOfMeasureForParticleSensor has no
                    // case for it, so its unit comes from that method's default extension mapping
                    // rather than from a preference.
                    return GetSuffix(GetUnitOfMeasureForParticleSensor(particleSensor));
                case ParticleSensor.Humidity:
                case ParticleSensor.HumidityDhtCorrected:
                case ParticleSensor.BatteryPercent:
                case ParticleSensor.AnalogInput1:
                case ParticleSensor.AnalogInput2:
                case ParticleSensor.AnalogInput3:
                case ParticleSensor.AnalogInput4:
                case ParticleSensor.BatteryPercentRaw:
                case ParticleSensor.HumiditySensor:
                case ParticleSensor.CO2Sensor:
                case ParticleSensor.WaterContent:
                    return GetSuffix(UnitOfMeasure.Percent);
                case ParticleSensor.PhSensor:
                case ParticleSensor.PhSensor2:
                    return GetSuffix(UnitOfMeasure.PotentialOfHydrogen);
                case ParticleSensor.BinaryInput:
                    return GetSuffix(UnitOfMeasure.Binary);
                case ParticleSensor.Conductivity:
                case ParticleSensor.ElectricalConductivityRaw:
                case ParticleSensor.ElectricalConductivitySensor:
                case ParticleSensor.ElectricalConductivitySensor2:
                case ParticleSensor.ElectricalConductivitySensor3:
                case ParticleSensor.PpmConductivity:
                    return GetSuffix(UnitOfMeasure.ElectricalConductivity);
                case ParticleSensor.AnalogValue:
                // Cases are tried in order, so a sensor named in an earlier case keeps that
                // mapping even if IsAnalog returns true for it. Only sensors not yet matched reach
                // this guard.
                case var _ when particleSensor.IsAnalog():
                    return GetSuffix(UnitOfMeasure.Analog);
                case ParticleSensor.RawTemperature:
                    return GetSuffix(UnitOfMeasure.Celsius100);
                case ParticleSensor.VoltageSensor:
                case ParticleSensor.Co2Valve:
                case ParticleSensor.O2Valve:
                case ParticleSensor.Co2InchWgValve:
                case ParticleSensor.O2InchWgValve:
                case ParticleSensor.O2PartialPressure:
                case ParticleSensor.Co2PartialPressure:
                case ParticleSensor.BatteryVolts:
                case ParticleSensor.VoltageSensor2:
                case ParticleSensor.VoltageSensor3:
                case ParticleSensor.VoltageSensor4:
                    return GetSuffix(UnitOfMeasure.VoltOnOff);
                case ParticleSensor.ElectricalConductivity:
                    return GetSuffix(UnitOfMeasure.ElectricConductivityUnit);
                case ParticleSensor.PressureSensor:
                case ParticleSensor.DifferentialPressureSensorPA:
                    return GetSuffix(UnitOfMeasure.Kpa);
                case ParticleSensor.SignalStrength:
                    return GetSuffix(UnitOfMeasure.Dbm);
                case ParticleSensor.CurrentSensor:
                    return GetSuffix(UnitOfMeasure.Amps);
                case ParticleSensor.Lumens:
                    return GetSuffix(UnitOfMeasure.LyonLED450W);
                case ParticleSensor.FlowSensor:
                    return GetSuffix(UnitOfMeasure.LitersPerHour);
                case ParticleSensor.BinaryOutput:
                case ParticleSensor.BinaryValue:
                case ParticleSensor.StatusTable:
                case ParticleSensor.RelayStatus:
                case ParticleSensor.AlarmStatus:
                    return GetSuffix(UnitOfMeasure.BinaryOff);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A recorded unit wins over the sensor mapping. When a metric is also given, the unit
        /// first passes through GetConvertedUnitOfMeasure, so the suffix names the unit the
        /// converted value is shown in. Example: Kpa, the VPD metric and a Millibars preference
        /// give the millibar suffix. Without a metric the recorded unit is used as it stands.
        /// </summary>
        public string GetSuffix(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric)
        {
            if (unitOfMeasure != null) // unit of measure is already calibrated, we just need to convert so that it's consistent in the particle Sensor Map
            {
                if (dataPointMetric.HasValue)
                {
                    unitOfMeasure = GetConvertedUnitOfMeasure(unitOfMeasure.Value, dataPointMetric.Value);
                }

                return GetSuffix(unitOfMeasure.Value);
            }
            
            return GetSuffix(particleSensor);
        }

        public string GetSuffix(UnitOfMeasure unitOfMeasure)
        {
            return unitOfMeasure.GetSuffix();
        }

        public decimal GetUnconvertedValue(decimal value, ParticleSensor particleSensor, bool useDelta = false)
        {
            // Reverses the sensor path of GetConvertedValue, turning a display value back into
            // Fahrenheit, ppm, kPa or lux. Example: 25 under a Celsius preference returns 77.00.
            return getUnconvertedValue(value, particleSensor, out _, useDelta);
        }

        public decimal GetUnconvertedValue(decimal value, ParticleSensor particleSensor, out UnitOfMeasure unitOfMeasure, bool useDelta = false)
        {
            return getUnconvertedValue(value, particleSensor, out unitOfMeasure, useDelta);
        }

        public decimal GetUnconvertedValue(decimal value, BacnetDevice bacnetDevice)
        {
            return GetUnconvertedValue(value, bacnetDevice, out _);
        }

        public decimal GetUnconvertedValue(decimal value, BacnetDevice bacnetDevice, out UnitOfMeasure unitOfMeasure, bool useDelta = false)
        {
            // A null device is accepted here and yields the None unit and a null metric. That
            // matches no branch, so the value is returned unchanged with None as the out unit.
            return GetUnconvertedValue(value, bacnetDevice?.UnitOfMeasure ?? UnitOfMeasure.None, bacnetDevice?.DataPointMetric, out unitOfMeasure, useDelta);
        }

        public decimal GetUnconvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, bool useDelta = false)
        {
            return GetUnconvertedValue(value, calibrationUnitOfMeasure, calibrationDataPointMetric, out _, useDelta);
        }

        /// <summary>
        /// Calibration reverse: takes a value shown in the preference unit and returns it in the
        /// recorded unit. The out unit is the recorded unit when a branch fires. Otherwise it stays
        /// None, whereas the forward overload reports the recorded unit in that case.
        /// </summary>
        public decimal GetUnconvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, out UnitOfMeasure unitOfMeasure, bool useDelta = false)
        {
            // Preset so that every fall-through path reports None.
            unitOfMeasure = UnitOfMeasure.None;

            if (calibrationUnitOfMeasure == UnitOfMeasure.Celsius && TemperatureUnitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                unitOfMeasure = UnitOfMeasure.Celsius;
                // Example: 77 shown in Fahrenheit returns 25.00 for a Celsius calibration; with
                // useDelta, a difference of 9 returns 5.00.
                return useDelta ? getCelsiusFromFahrenheitIntercept(value) : getCelsiusFromFahrenheit(value);
            }
            else if (calibrationUnitOfMeasure == UnitOfMeasure.Fahrenheit && TemperatureUnitOfMeasure == UnitOfMeasure.Celsius)
            {
                unitOfMeasure = UnitOfMeasure.Fahrenheit;
                return useDelta ? getFahrenheitFromCelsiusIntercept(value) : getFahrenheitFromCelsius(value);
            }
            else if (calibrationDataPointMetric == DataPointMetric.VaporPressureDifficit)
            {
                if (calibrationUnitOfMeasure == UnitOfMeasure.Kpa && VpdUnitOfMeasure == UnitOfMeasure.Millibars)
                {
                    unitOfMeasure = UnitOfMeasure.Kpa;
                    return getKpaFromMillibars(value);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.Millibars && VpdUnitOfMeasure == UnitOfMeasure.Kpa)
                {
                    unitOfMeasure = UnitOfMeasure.Millibars;
                    return getMillibarsFromKpa(value);
                }
            }
            else if (calibrationDataPointMetric == DataPointMetric.TotalDissolvedSolids)
            {
                if (calibrationUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion && TdsUnitOfMeasure == UnitOfMeasure.ElectricalConductivity)
                {
                    unitOfMeasure = UnitOfMeasure.ParticlesPerMillion;
                    return getPpmFromEc(value);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.ElectricalConductivity && TdsUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion)
                {
                    unitOfMeasure = UnitOfMeasure.ElectricalConductivity;
                    return getEcFromPpm(value);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion && TdsUnitOfMeasure == UnitOfMeasure.MicrosiemensPerCentimeter)
                {
                    unitOfMeasure = UnitOfMeasure.ParticlesPerMillion;
                    // Example: 2000 shown in uS/cm is divided to 2 EC, then multiplied to 1000
                    // ppm.
                    return getPpmFromEc(value / 1000);
                }
                else if (calibrationUnitOfMeasure == UnitOfMeasure.MicrosiemensPerCentimeter && TdsUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion)
                {
                    unitOfMeasure = UnitOfMeasure.MicrosiemensPerCentimeter;
                    // Example: 1000 shown in ppm becomes 2.00 EC and then 2000 uS/cm. The
                    // two-place EC rounding applies before the scaling.
                    return getEcFromPpm(value) * 1000;
                }
            }

            // This check sits outside the else-if chain, so it also runs after a VPD or TDS block
            // whose unit pair did not match. It tests IsPpfd on the preference instead of
            // comparing against Lux. A preference for which IsPpfd is false leaves the value
            // unchanged.
            if (calibrationUnitOfMeasure == UnitOfMeasure.Lux && LightLevelUnitOfMeasure.IsPpfd())
            {
                unitOfMeasure = UnitOfMeasure.Lux;
                // Example: 330 under LyonLED450W returns 330 / 0.0165 = 20000 lux.
                return getLuxFromPpfd(value, LightLevelUnitOfMeasure);
            }

            // Return previous value
            return value;
        }

        /// <summary>
        /// Uses the same sensor groups as GetSuffix; unlisted sensors get a minimum of 0.
        /// </summary>
        public decimal GetMinRange(ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.Temperature:
                case ParticleSensor.Illuminance:
                case ParticleSensor.DewPoint:
                case ParticleSensor.TotalDissolvedSolid:
                case ParticleSensor.LightLevel:
                case ParticleSensor.ReservoirWaterTemp:
                case ParticleSensor.VaporPressureDifficit:
                case ParticleSensor.TemperatureSensor1:
                case ParticleSensor.TemperatureSensor2:
                case ParticleSensor.TemperatureSensor3:
                case ParticleSensor.TemperatureSensor4:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.WaterTemperature:
                case ParticleSensor.LeafTemperature:
                    return GetMinRange(GetUnitOfMeasureForParticleSensor(particleSensor));
                case ParticleSensor.Humidity:
                case ParticleSensor.HumidityDhtCorrected:
                case ParticleSensor.BatteryPercent:
                case ParticleSensor.AnalogInput1:
                case ParticleSensor.AnalogInput2:
                case ParticleSensor.AnalogInput3:
                case ParticleSensor.AnalogInput4:
                case ParticleSensor.BatteryPercentRaw:
                case ParticleSensor.HumiditySensor:
                case ParticleSensor.CO2Sensor:
                case ParticleSensor.WaterContent:
                    return GetMinRange(UnitOfMeasure.Percent);
                case ParticleSensor.PhSensor:
                case ParticleSensor.PhSensor2:
                    return GetMinRange(UnitOfMeasure.PotentialOfHydrogen);
                case ParticleSensor.BinaryInput:
                    return GetMinRange(UnitOfMeasure.Binary);
                case ParticleSensor.Conductivity:
                case ParticleSensor.ElectricalConductivityRaw:
                case ParticleSensor.ElectricalConductivitySensor:
                case ParticleSensor.ElectricalConductivitySensor2:
                case ParticleSensor.ElectricalConductivitySensor3:
                case ParticleSensor.PpmConductivity:
                    return GetMinRange(UnitOfMeasure.ElectricalConductivity);
                case ParticleSensor.AnalogValue:
                case var _ when particleSensor.IsAnalog():
                    return GetMinRange(UnitOfMeasure.Analog);
                case ParticleSensor.RawTemperature:
                    return GetMinRange(UnitOfMeasure.Celsius100);
                case ParticleSensor.VoltageSensor:
                case ParticleSensor.Co2Valve:
                case ParticleSensor.O2Valve:
                case ParticleSensor.Co2InchWgValve:
                case ParticleSensor.O2InchWgValve:
                case ParticleSensor.O2PartialPressure:
                case ParticleSensor.Co2PartialPressure:
                case ParticleSensor.BatteryVolts:
                case ParticleSensor.VoltageSensor2:
                case ParticleSensor.VoltageSensor3:
                case ParticleSensor.VoltageSensor4:
                    return GetMinRange(UnitOfMeasure.VoltOnOff);
                case ParticleSensor.ElectricalConductivity:
                    return GetMinRange(UnitOfMeasure.ElectricConductivityUnit);
                case ParticleSensor.PressureSensor:
                case ParticleSensor.DifferentialPressureSensorPA:
                    return GetMinRange(UnitOfMeasure.Kpa);
                case ParticleSensor.SignalStrength:
                    return GetMinRange(UnitOfMeasure.Dbm);
                case ParticleSensor.CurrentSensor:
                    return GetMinRange(UnitOfMeasure.Amps);
                case ParticleSensor.Lumens:
                    return GetMinRange(UnitOfMeasure.LyonLED450W);
                case ParticleSensor.FlowSensor:
                    return GetMinRange(UnitOfMeasure.LitersPerHour);
                case ParticleSensor.BinaryOutput:
                case ParticleSensor.BinaryValue:
                case ParticleSensor.StatusTable:
                case ParticleSensor.RelayStatus:
                case ParticleSensor.AlarmStatus:
                    return GetMinRange(UnitOfMeasure.BinaryOff);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A recorded unit wins over the sensor mapping and, with a metric, is first mapped to its
        /// display unit, so the minimum matches the converted values.
        /// </summary>
        public decimal GetMinRange(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric)
        {
            if (unitOfMeasure != null) // unit of measure is already calibrated, we just need to convert so that it's consistent in the particle Sensor Map
            {
                if (dataPointMetric.HasValue)
                {
                    unitOfMeasure = GetConvertedUnitOfMeasure(unitOfMeasure.Value, dataPointMetric.Value);
                }

                return GetMinRange(unitOfMeasure.Value);
            }

            return GetMinRange(particleSensor);
        }

        public decimal GetMinRange(UnitOfMeasure unitOfMeasure)
        {
            return unitOfMeasure.GetMinRange();
        }

        /// <summary>
        /// Unlisted sensors get a maximum of 100. The sensor itself is passed on for the
        /// preference-driven and conductivity groups, so the extension can vary those maxima by
        /// sensor; the other groups pass no sensor.
        /// </summary>
        public decimal GetMaxRange(ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.Temperature:
                case ParticleSensor.Illuminance:
                case ParticleSensor.DewPoint:
                case ParticleSensor.TotalDissolvedSolid:
                case ParticleSensor.LightLevel:
                case ParticleSensor.ReservoirWaterTemp:
                case ParticleSensor.VaporPressureDifficit:
                case ParticleSensor.TemperatureSensor1:
                case ParticleSensor.TemperatureSensor2:
                case ParticleSensor.TemperatureSensor3:
                case ParticleSensor.TemperatureSensor4:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.WaterTemperature:
                case ParticleSensor.LeafTemperature:
                    return GetMaxRange(GetUnitOfMeasureForParticleSensor(particleSensor), particleSensor);
                case ParticleSensor.Humidity:
                case ParticleSensor.HumidityDhtCorrected:
                case ParticleSensor.BatteryPercent:
                case ParticleSensor.AnalogInput1:
                case ParticleSensor.AnalogInput2:
                case ParticleSensor.AnalogInput3:
                case ParticleSensor.AnalogInput4:
                case ParticleSensor.BatteryPercentRaw:
                case ParticleSensor.HumiditySensor:
                case ParticleSensor.CO2Sensor:
                case ParticleSensor.WaterContent:
                    return GetMaxRange(UnitOfMeasure.Percent);
                case ParticleSensor.PhSensor:
                case ParticleSensor.PhSensor2:
                    return GetMaxRange(UnitOfMeasure.PotentialOfHydrogen);
                case ParticleSensor.BinaryInput:
                    return GetMaxRange(UnitOfMeasure.Binary);
                case ParticleSensor.Conductivity:
                case ParticleSensor.ElectricalConductivityRaw:
                case ParticleSensor.ElectricalConductivitySensor:
                case ParticleSensor.ElectricalConductivitySensor2:
                case ParticleSensor.ElectricalConductivitySensor3:
                case ParticleSensor.PpmConductivity:
                    return GetMaxRange(UnitOfMeasure.ElectricalConductivity, particleSensor);
                case ParticleSensor.AnalogValue:
                case var _ when particleSensor.IsAnalog():
                    return GetMaxRange(UnitOfMeasure.Analog);
                case ParticleSensor.RawTemperature:
                    return GetMaxRange(UnitOfMeasure.Celsius100);
                case ParticleSensor.VoltageSensor:
                case ParticleSensor.Co2Valve:
                case ParticleSensor.O2Valve:
                case ParticleSensor.Co2InchWgValve:
                case ParticleSensor.O2InchWgValve:
                case ParticleSensor.O2PartialPressure:
                case ParticleSensor.Co2PartialPressure:
                case ParticleSensor.BatteryVolts:
                case ParticleSensor.VoltageSensor2:
                case ParticleSensor.VoltageSensor3:
                case ParticleSensor.VoltageSensor4:
                    return GetMaxRange(UnitOfMeasure.VoltOnOff);
                case ParticleSensor.ElectricalConductivity:
                    return GetMaxRange(UnitOfMeasure.ElectricConductivityUnit);
                case ParticleSensor.PressureSensor:
                case ParticleSensor.DifferentialPressureSensorPA:
                    return GetMaxRange(UnitOfMeasure.Kpa);
                case ParticleSensor.SignalStrength:
                    return GetMaxRange(UnitOfMeasure.Dbm);
                case ParticleSensor.CurrentSensor:
                    return GetMaxRange(UnitOfMeasure.Amps);
                case ParticleSensor.Lumens:
                    return GetMaxRange(UnitOfMeasure.LyonLED450W);
                case ParticleSensor.FlowSensor:
                    return GetMaxRange(UnitOfMeasure.LitersPerHour);
                case ParticleSensor.BinaryOutput:
                case ParticleSensor.BinaryValue:
                case ParticleSensor.StatusTable:
                case ParticleSensor.RelayStatus:
                case ParticleSensor.AlarmStatus:
                    return GetMaxRange(UnitOfMeasure.BinaryOff);
                default:
                    return 100;
            }
        }

        public decimal GetMaxRange(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric)
        {
            if (unitOfMeasure != null) // unit of measure is already calibrated, we just need to convert so that it's consistent in the particle Sensor Map
            {
                if (dataPointMetric.HasValue)
                {
                    unitOfMeasure = GetConvertedUnitOfMeasure(unitOfMeasure.Value, dataPointMetric.Value);
                }

                // The sensor is passed together with the recorded unit, so per-sensor maxima still
                // apply when a calibration unit is present.
                return GetMaxRange(unitOfMeasure.Value, particleSensor);
            }

            return GetMaxRange(particleSensor);
        }

        public decimal GetMaxRange(UnitOfMeasure unitOfMeasure, ParticleSensor? particleSensor = null)
        {
            return unitOfMeasure.GetMaxRange(particleSensor);
        }

        /// <summary>
        /// Static and independent of the preferences. It returns Binary for BinaryInput and
        /// VoltOnOff for the voltage and valve group used in the suffix switch; any other sensor
        /// gives None.
        /// </summary>
        public static UnitOfMeasure GetBinaryUnitOfMeasureForParticleSensor(ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.BinaryInput:
                    return UnitOfMeasure.Binary;
                case ParticleSensor.VoltageSensor:
                case ParticleSensor.Co2Valve:
                case ParticleSensor.O2Valve:
                case ParticleSensor.Co2InchWgValve:
                case ParticleSensor.O2InchWgValve:
                case ParticleSensor.O2PartialPressure:
                case ParticleSensor.Co2PartialPressure:
                case ParticleSensor.BatteryVolts:
                case ParticleSensor.VoltageSensor2:
                case ParticleSensor.VoltageSensor3:
                case ParticleSensor.VoltageSensor4:
                    return UnitOfMeasure.VoltOnOff;
                default:
                    return UnitOfMeasure.None;
            }
        }

        /// <summary>
        /// Ten temperature-type sensors follow TemperatureUnitOfMeasure. The TDS, light and VPD
        /// sensors follow their own preferences. Every other sensor is resolved through the
        /// ParticleSensor extension and ignores the preferences.
        /// </summary>
        public UnitOfMeasure GetUnitOfMeasureForParticleSensor(ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.Temperature:
                case ParticleSensor.DewPoint:
                case ParticleSensor.ReservoirWaterTemp:
                case ParticleSensor.TemperatureSensor1:
                case ParticleSensor.TemperatureSensor2:
                case ParticleSensor.TemperatureSensor3:
                case ParticleSensor.TemperatureSensor4:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.WaterTemperature:
                case ParticleSensor.LeafTemperature:
                    return TemperatureUnitOfMeasure;
                case ParticleSensor.TotalDissolvedSolid:
                    return TdsUnitOfMeasure;
                case ParticleSensor.LightLevel:
                    return LightLevelUnitOfMeasure;
                case ParticleSensor.VaporPressureDifficit:
                    return VpdUnitOfMeasure;
                default:
                    return particleSensor.GetUnitOfMeasure();
            }
        }

        /// <summary>
        /// Only Temperature, TotalDissolvedSolids, LightLevel and VaporPressureDifficit read
        /// preferences. The explicitly listed None group returns the same result as the default
        /// case.
        /// </summary>
        public UnitOfMeasure GetUnitOfMeasureForDataPointMetric(DataPointMetric dataPointMetric)
        {
            switch (dataPointMetric)
            {
                case DataPointMetric.Temperature:
                    return TemperatureUnitOfMeasure;
                case DataPointMetric.Humidity:
                case DataPointMetric.Dewpoint:
                case DataPointMetric.WaterReservoir:
                case DataPointMetric.BatteryLevel:
                    return UnitOfMeasure.Percent;
                case DataPointMetric.LiquidPH:
                    return UnitOfMeasure.PotentialOfHydrogen;
                case DataPointMetric.Co2:
                    return UnitOfMeasure.ParticlesPerMillion;
                case DataPointMetric.TotalDissolvedSolids:
                    return TdsUnitOfMeasure;
                case DataPointMetric.BinaryStatus:
                    return UnitOfMeasure.Binary;
                case DataPointMetric.LightLevel:
                    return LightLevelUnitOfMeasure;
                case DataPointMetric.VaporPressureDifficit:
                    return VpdUnitOfMeasure;
                case DataPointMetric.ElectricalConductivity:
                    return UnitOfMeasure.ElectricalConductivity;
                case DataPointMetric.AnalogInput1:
                    return UnitOfMeasure.Analog;
                case DataPointMetric.RawTemperature:
                    return UnitOfMeasure.Celsius100;
                case DataPointMetric.Lumens:
                    return UnitOfMeasure.Lumens;
                case DataPointMetric.Voltage:
                    return UnitOfMeasure.VoltOnOff;
                case DataPointMetric.Conductivity:
                case DataPointMetric.ConductivityRaw:
                    return UnitOfMeasure.ElectricConductivityUnit;
                case DataPointMetric.PressureSensor:
                case DataPointMetric.DifferentialPressure:
                    return UnitOfMeasure.Kpa;
                case DataPointMetric.SignalStrength:
                    return UnitOfMeasure.Dbm;
                case DataPointMetric.Current:
                    return UnitOfMeasure.Amps;
                case DataPointMetric.LightFixture:
                    return UnitOfMeasure.LyonLED450W;
                case DataPointMetric.Ppfd:
                    return UnitOfMeasure.Ppfd;
                case DataPointMetric.FluidFlow:
                    return UnitOfMeasure.LitersPerHour;
                case DataPointMetric.WaterPressure:
                    return UnitOfMeasure.Psi;
                case DataPointMetric.StaticPressure:
                    return UnitOfMeasure.Pa;
                case DataPointMetric.DeliveredPower:
                case DataPointMetric.Enthalpy:
                case DataPointMetric.AnalogInput2:
                case DataPointMetric.AnalogInput3:
                case DataPointMetric.AnalogInput4:
                case DataPointMetric.Flow:
                    return UnitOfMeasure.None;
                default:
                    return UnitOfMeasure.None;
            }
        }

        /// <summary>
        /// Temperatures, VPD and light intensity follow the preferences. Tds is fixed at ppm
        /// regardless of TdsUnitOfMeasure, and CO2 shares Percent with air humidity.
        /// </summary>
        public UnitOfMeasure GetUnitOfMeasureFromSetpointOption(SetpointVariables option)
        {
            switch (option)
            {
                case SetpointVariables.AirTemperature:
                case SetpointVariables.WaterTemperature:
                case SetpointVariables.Dewpoint:
                    return TemperatureUnitOfMeasure;
                case SetpointVariables.Tds:
                    return UnitOfMeasure.ParticlesPerMillion;
                case SetpointVariables.CO2:
                case SetpointVariables.AirHumidity:
                    return UnitOfMeasure.Percent;
                case SetpointVariables.Vpd:
                    return VpdUnitOfMeasure;
                case SetpointVariables.LightIntensity:
                    return LightLevelUnitOfMeasure;
                default:
                    return UnitOfMeasure.None;
            }
        }

        /// <summary>
        /// Static and independent of the preferences. A null target or identical units return the
        /// input. Branches are chosen by the unit pair alone. Temperatures round to three places,
        /// so 100 Fahrenheit becomes 37.778 here, against 37.78 in the instance methods.
        /// </summary>
        public static decimal ConvertToSpecificUom(decimal value, UnitOfMeasure inputUnitOfMeasure, UnitOfMeasure? outputUnitOfMeasure, DataPointMetric? dataPointMetric)
        {
            if (outputUnitOfMeasure == null)
            {
                return value;
            }

            if (inputUnitOfMeasure == outputUnitOfMeasure)
            {
                return value;
            }

            if (inputUnitOfMeasure == UnitOfMeasure.Celsius && outputUnitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                return getFahrenheitFromCelsius(value, 3);
            }
            else if (inputUnitOfMeasure == UnitOfMeasure.Fahrenheit && outputUnitOfMeasure == UnitOfMeasure.Celsius)
            {
                return getCelsiusFromFahrenheit(value, 3);
            }

            if (inputUnitOfMeasure == UnitOfMeasure.Kpa && outputUnitOfMeasure == UnitOfMeasure.Millibars)
            {
                return getMillibarsFromKpa(value);
            }
            else if (inputUnitOfMeasure == UnitOfMeasure.Millibars && outputUnitOfMeasure == UnitOfMeasure.Kpa)
            {
                return getKpaFromMillibars(value);
            }

            if (inputUnitOfMeasure == UnitOfMeasure.ElectricalConductivity && outputUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion)
            {
                return getPpmFromEc(value);
            }
            else if (inputUnitOfMeasure == UnitOfMeasure.ParticlesPerMillion && outputUnitOfMeasure == UnitOfMeasure.ElectricalConductivity)
            {
                return getEcFromPpm(value);
            }

            if (inputUnitOfMeasure == UnitOfMeasure.Lux && outputUnitOfMeasure != UnitOfMeasure.Lux)
            {
                // outputUnitOfMeasure is non-null here because of the first check. Any lux input
                // with a different target goes through getPpfdFromLux, and targets missing from
                // its switch return the value unchanged.
                return getPpfdFromLux(value, outputUnitOfMeasure.Value);
            }

            return value;
        }

        /// <summary>
        /// Reads four keys. Each value that parses replaces its preference; missing or unparsable
        /// values keep the current one. The generic Enum.TryParse used here is case-sensitive and
        /// also accepts numeric strings, including numbers with no named member. Example: "Celsius"
        /// sets the temperature preference, while "celsius" leaves it as it was.
        /// </summary>
        public void SetUnitsFromQuerystring(IDictionary<string, string> querystringValues)
        {
            bool hasTemp = Enum.TryParse(getQuerystringValue(querystringValues, "tempUnitOfMeasure"), out UnitOfMeasure tempUnitOfMeasure);
            bool hasTds = Enum.TryParse(getQuerystringValue(querystringValues, "tdsUnitOfMeasure"), out UnitOfMeasure tdsUnitOfMeasure);
            bool hasVpd = Enum.TryParse(getQuerystringValue(querystringValues, "vpdUnitOfMeasure"), out UnitOfMeasure vpdUnitOfMeasure);
            bool hasLightLevel = Enum.TryParse(getQuerystringValue(querystringValues, "lightLevelUnitOfMeasure"), out UnitOfMeasure lightLevelUnitOfMeasure);

            // Values are assigned only after all four keys are parsed, and a key that fails leaves
            // just its own preference untouched.
            TemperatureUnitOfMeasure = hasTemp ? tempUnitOfMeasure : TemperatureUnitOfMeasure;
            TdsUnitOfMeasure = hasTds ? tdsUnitOfMeasure : TdsUnitOfMeasure;
            VpdUnitOfMeasure = hasVpd ? vpdUnitOfMeasure : VpdUnitOfMeasure;
            LightLevelUnitOfMeasure = hasLightLevel ? lightLevelUnitOfMeasure : LightLevelUnitOfMeasure;
        }

        private static string getQuerystringValue(IDictionary<string, string> querystringValues, string key)
        {
            // A null dictionary or a missing key yields null, which Enum.TryParse rejects, so the
            // caller keeps the existing preference.
            return querystringValues != null && querystringValues.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>
        /// Base conversion method. Takes Particle Sensor/Calibration in CELSIUS / MILLIBARS etc and converts it to FAHRENHEIT / KPA etc values
        /// </summary>
        private decimal getUnconvertedValue(decimal value, ParticleSensor particleSensor, out UnitOfMeasure uom, bool useDelta = false)
        {
            // Mirror of the sensor path of GetConvertedValue, with the same branch conditions and
            // the opposite helpers. The out unit is the sensor's display unit, whichever branch
            // runs.
            uom = GetUnitOfMeasureForParticleSensor(particleSensor);

            if (particleSensor.IsTemperatureSensor() && uom == UnitOfMeasure.Celsius)
            {
                return useDelta ? getFahrenheitFromCelsiusIntercept(value) : getFahrenheitFromCelsius(value);
            }
            else if (particleSensor == ParticleSensor.TotalDissolvedSolid && uom == UnitOfMeasure.ElectricalConductivity)
            {
                return getPpmFromEc(value);
            }
            else if (particleSensor == ParticleSensor.VaporPressureDifficit && uom == UnitOfMeasure.Millibars)
            {
                return getKpaFromMillibars(value);
            }
            else if (particleSensor == ParticleSensor.LightLevel)
            {
                // Light sensors always go through getLuxFromPpfd. Under a Lux preference or an
                // unlisted unit, the default case returns the value unchanged.
                return getLuxFromPpfd(value, uom);
            }

            return value;
        }

        /// <summary>
        /// Step size per unit; unlisted units default to 1, the same as the many explicit 1 cases.
        /// Examples: ppm steps by 50, Kpa by 0.01, Lux by 1000.
        /// </summary>
        public static decimal GetUnitOrMeasureIncrement(UnitOfMeasure unitOfMeasure)
        {
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.Celsius:
                    return 1;
                case UnitOfMeasure.Fahrenheit:
                    return 1;
                case UnitOfMeasure.ParticlesPerMillion:
                    return 50;
                case UnitOfMeasure.ElectricConductivityUnit:
                    return 1;
                case UnitOfMeasure.Percent:
                    return 1;
                case UnitOfMeasure.ElectricalConductivity:
                    return (decimal)0.1;
                case UnitOfMeasure.Lux:
                    return 1000;
                case UnitOfMeasure.Kpa:
                    return (decimal)0.01;
                case UnitOfMeasure.Millibars:
                    return 1;
                case UnitOfMeasure.Analog:
                    return 1;
                case UnitOfMeasure.Celsius100:
                    return 1;
                case UnitOfMeasure.BinaryOff:
                    return 1;
                case UnitOfMeasure.Lumens:
                    return 1000;
                case UnitOfMeasure.Dbm:
                    return 1;
                case UnitOfMeasure.Amps:
                    return 1;
                case UnitOfMeasure.SatoBoost:
                    return 250;
                case UnitOfMeasure.LyonLED450W:
                case UnitOfMeasure.HorticopeLED300W:
                case UnitOfMeasure.HorticopeLED450W:
                case UnitOfMeasure.FluenceSPYDR2I600W:
                case UnitOfMeasure.FluenceSPYDR2P600W:
                case UnitOfMeasure.FluenceSPYDR2I1000W:
                case UnitOfMeasure.Hpsl1000W:
                case UnitOfMeasure.Digilux1000W:
                case UnitOfMeasure.LumatecSuperSun1000W:
                case UnitOfMeasure.PlantmaxxxLEDMaxxAsymmetric480W:
                case UnitOfMeasure.Ppfd:
                    // All fixture light units share a step of 10, as does the generic Ppfd unit.
                    return 10;
                case UnitOfMeasure.LitersPerHour:
                    return 1;
                case UnitOfMeasure.Centimeters3PerCentimeters3:
                    return 1;
                case UnitOfMeasure.PotentialOfHydrogen:
                    return (decimal)0.01;
                case UnitOfMeasure.Binary:
                case UnitOfMeasure.VoltOnOff:
                    return 1;
                case UnitOfMeasure.MillisiemensPerCentimeter:
                case UnitOfMeasure.MicrosiemensPerCentimeter:
                    return 1;
                case UnitOfMeasure.Psi:
                    return (decimal)0.1;
                case UnitOfMeasure.Pa:
                    return 1;
                case UnitOfMeasure.Kilohms:
                    return 1;
                case UnitOfMeasure.Volts:
                    return (decimal)0.1;
                case UnitOfMeasure.DissolvedOxygenPpm:
                    return (decimal)0.01;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// A Fahrenheit temperature is first converted to Celsius and rounded to two places; any
        /// other unit is taken as Celsius. The exponential is computed in double, cast to decimal,
        /// divided by 1000 and scaled by the dry fraction (1 - humidity / 100). Example: 25 Celsius
        /// and 50 percent give about 1.58 kPa, or 15.84 with a Millibars output. Other outputs stay
        /// in kPa.
        /// </summary>
        public static decimal GetVpd(decimal temp, UnitOfMeasure tempUnitOfMeasure, decimal humidity, UnitOfMeasure outputUnitOfMeasure)
        {
            double tempCelsius = (double)temp;

            if (tempUnitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                tempCelsius = (double)getCelsiusFromFahrenheit(temp);
            }

            // The exponent nears infinity as the temperature approaches -237.3 Celsius from below.
            // Math.Pow then returns Infinity, and the decimal cast on the next line throws
            // OverflowException.
            double insideEvap = tempCelsius / (tempCelsius + 237.3) * 17.2694;
            // Humidity is applied in decimal: 100 percent gives 0, and values above 100 give a
            // negative result.
            decimal vpd = (decimal)(610.78 * Math.Pow(EulerNumber, insideEvap)) / 1000 * (1 - (humidity / 100));

            if (outputUnitOfMeasure == UnitOfMeasure.Millibars)
                vpd = getMillibarsFromKpa(vpd);

            return Math.Round(vpd, 2);
        }

        private static decimal getCelsiusFromFahrenheit(decimal value, int precision = 2)
        {
            // Math.Round on decimal uses round-half-to-even by default, so midpoints go to the
            // even digit. Example: 212 becomes 100.00.
            return Math.Round((value - 32) * 5 / 9, precision);
        }

        private static decimal getFahrenheitFromCelsius(decimal value, int precision = 2)
        {
            return Math.Round((value * 9 / 5) + 32, precision);
        }

        private static decimal getCelsiusFromFahrenheitIntercept(decimal value, int precision = 2)
        {
            // Offset-free variant for temperature differences; it omits the 32-degree shift, so a
            // 9-degree Fahrenheit span becomes 5.00.
            return Math.Round((value * 5 / 9), precision);
        }

        private static decimal getFahrenheitFromCelsiusIntercept(decimal value, int precision = 2)
        {
            // Offset-free variant for temperature differences; a 5-degree Celsius span becomes
            // 9.00.
            return Math.Round((value * 9 / 5), precision);
        }

        private static decimal getMillibarsFromKpa(decimal value)
        {
            // Not rounded; decimal multiplication by 10 keeps every digit.
            return value * 10;
        }

        private static decimal getKpaFromMillibars(decimal value)
        {
            // Not rounded; dividing by 10 in decimal is exact for the values this class produces.
            return value / 10;
        }

        private static decimal getLuxFromPpfd(decimal value, UnitOfMeasure unitOfMeasure)
        {
            // Divides by the same per-unit factor that getPpfdFromLux multiplies by, so the pair
            // round-trips apart from decimal division precision. Units missing from the switch,
            // including Lux and Ppfd, return the value unchanged.
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.LyonLED450W: return value / 0.0165M;
                case UnitOfMeasure.HorticopeLED300W: return value / 0.023M;
                case UnitOfMeasure.HorticopeLED450W: return value / 0.0345M;
                case UnitOfMeasure.FluenceSPYDR2I600W: return value / 0.0172M;
                case UnitOfMeasure.FluenceSPYDR2P600W: return value / 0.0178M;
                case UnitOfMeasure.FluenceSPYDR2I1000W: return value / 0.019M;
                case UnitOfMeasure.Hpsl1000W: return value / 0.0134M;
                case UnitOfMeasure.Digilux1000W: return value / 0.016M;
                case UnitOfMeasure.LumatecSuperSun1000W: return value / 0.0129M;
                case UnitOfMeasure.PlantmaxxxLEDMaxxAsymmetric480W: return value / 0.0181M;
                default: return value;
            }
        }

        private static decimal getPpfdFromLux(decimal value, UnitOfMeasure unitOfMeasure)
        {
            // Multiplies lux by a fixed factor per fixture unit. Example: 10000 lux under
            // HorticopeLED300W gives 230. Unlisted units return the input.
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.LyonLED450W: return value * 0.0165M;
                case UnitOfMeasure.HorticopeLED300W: return value * 0.023M;
                case UnitOfMeasure.HorticopeLED450W: return value * 0.0345M;
                case UnitOfMeasure.FluenceSPYDR2I600W: return value * 0.0172M;
                case UnitOfMeasure.FluenceSPYDR2P600W: return value * 0.0178M;
                case UnitOfMeasure.FluenceSPYDR2I1000W: return value * 0.019M;
                case UnitOfMeasure.Hpsl1000W: return value * 0.0134M;
                case UnitOfMeasure.Digilux1000W: return value * 0.016M;
                case UnitOfMeasure.LumatecSuperSun1000W: return value * 0.0129M;
                case UnitOfMeasure.PlantmaxxxLEDMaxxAsymmetric480W: return value * 0.0181M;
                default: return value;
            }
        }

        private static decimal getPpmFromEc(decimal value)
        {
            // Rounds to whole ppm with round-half-to-even, so 2.001 EC gives 1000.5 and then 1000,
            // while 2.003 EC gives 1001.5 and then 1002.
            return Math.Round(value * _ppmPerEc, 0);
        }

        private static decimal getEcFromPpm(decimal value)
        {
            // Rounds to two places, so small values vanish: 2.5 ppm gives 0.005 and then 0.00. A
            // ppm-to-EC-to-ppm round trip can drift: 1001 gives 2.00 and then 1000.
            return Math.Round(value / _ppmPerEc, 2);
        }
    }
}
