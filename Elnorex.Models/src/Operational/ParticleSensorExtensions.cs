/*
 * Maps each ParticleSensor value to its metadata for display and configuration: metric, unit,
 * labels, sort position and which adjustment or control options may be offered. Each method is a
 * pure lookup on its arguments, with no shared state, so they can be called in any order. A few
 * fixed sensors have a meaning of their own. Generic inputs (analog, current loop, BACnet) get
 * their meaning from a DataPointMetric the caller supplies, and UsesCalibrationUnitOfMeasure is
 * the gate for that. The index helpers turn a zero-based channel number into a sensor value, and
 * GetAnalogInputIndex turns it back; GetSortId and the label methods build on them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Stateless static class of extension methods; anything outside a method's explicit cases
    /// falls to its closing return, so adding an enum value without updating a method silently
    /// gives false, None, 0, null or int.MaxValue.
    /// </summary>
    public static class ParticleSensorExtensions
    {
        /// <summary>
        /// Decides whether the "calibrate to a value" option is offered. Only AmbientCo2 can return
        /// true. For it, with the same firmware and timestamp, the result is the exact opposite of
        /// AllowManualAdjustment: firmware 150 with timestamp 3 enables this option and disables
        /// manual adjustment, while firmware 140 or timestamp 0 does the reverse.
        /// </summary>
        public static bool AllowCalibrateToValue(this ParticleSensor particleSensor, int firmwareVersion, ushort? calibrationTimestamp)
        {
            switch (particleSensor)
            {
                // calibrationTimestamp is a nullable ushort, so the lifted "> 0" is false when it
                // is null; since a ushort can't be negative, "> 0" here means "has a non-zero
                // value".
                case ParticleSensor.AmbientCo2:
                    return firmwareVersion >= 148 && calibrationTimestamp > 0; // only enable the option if the co2 has not been scaled yet.
            }

            // Every sensor other than AmbientCo2 falls through here, so firmware and timestamp
            // only matter for CO2.
            return false;
        }

        /// <summary>
        /// Decides whether manual offset adjustment is offered. The sensor itself is checked first;
        /// only sensors that miss that switch go on to the vendorProduct switch. A match in the
        /// first switch therefore ignores the vendor, so Par depends only on
        /// supportsWeatherStationParCalibration and never on vendorProduct or the metric.
        /// </summary>
        public static bool AllowManualAdjustment(this ParticleSensor particleSensor, int firmwareVersion, ushort? calibrationTimestamp, string vendorProduct,
            bool supportsWeatherStationParCalibration, DataPointMetric? dataPointMetric = null)
        {
            switch (particleSensor)
            {
                // The two ambient temperatures and ambient humidity can always be adjusted,
                // whatever the firmware or vendor.
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.AmbientHumidity:
                    return true;

                // Null and zero timestamps count the same here because of the "?? 0", so firmware
                // 160 with no timestamp returns true, and firmware 160 with timestamp 7 returns
                // false.
                case ParticleSensor.AmbientCo2:
                    return firmwareVersion < 148 || (calibrationTimestamp ?? 0) == 0; // Only enable the option on arbitrary calibration if the co2 has not been scaled yet.

                // Only firmware 88 exactly, or 138 and above, allows it: firmware 100 returns
                // false and firmware 138 returns true.
                case ParticleSensor.SolutionTemperature:
                    return firmwareVersion == 88 || firmwareVersion >= 138;

                case ParticleSensor.Par:
                    return supportsWeatherStationParCalibration;
            }

            // Reached only for sensors outside the first switch. A null vendorProduct matches no
            // case and takes the default, so it returns false.
            switch (vendorProduct)
            {
                // For this product only the first three BACnet inputs are adjustable; any other
                // sensor breaks out and returns false at the end of the method.
                case "EE872O":
                    switch (particleSensor)
                    {
                        case ParticleSensor.BacnetInput1:
                        case ParticleSensor.BacnetInput2:
                        case ParticleSensor.BacnetInput3:
                            return true;
                    }
                    break;
                // Same as the previous product, with BacnetInput5 also allowed; BacnetInput4 is
                // not.
                case "AQ2":
                    switch (particleSensor)
                    {
                        case ParticleSensor.BacnetInput1:
                        case ParticleSensor.BacnetInput2:
                        case ParticleSensor.BacnetInput3:
                        case ParticleSensor.BacnetInput5:
                            return true;
                    }

                    break;
                // For these products the sensor value itself is not checked. Any sensor that
                // reached this switch, such as an analog input, is allowed when the
                // caller-supplied metric is temperature, humidity or CO2.
                case "MBS-PRO":
                case "MBS-K30":
                case "MBS-TH":
                case "MBS-S8":
                    // A missing metric can't be classified, so adjustment is refused instead of
                    // guessing from the sensor.
                    if (dataPointMetric == null)
                    {
                        return false;
                    }
                    switch (dataPointMetric)
                    {
                        case DataPointMetric.Temperature:
                        case DataPointMetric.Humidity:
                        case DataPointMetric.CarbonDioxideLevel:
                            return true;
                        default:
                            return false;
                    }
                // Any other vendor string, including null, disables adjustment for sensors not
                // matched by the first switch.
                default:
                    return false;

            }

            // Reached only when the first two products break out of their inner switch because the
            // sensor was not one of their listed BACnet inputs.
            return false;
        }

        /// <summary>
        /// Decides whether proportional control can be offered. The four fixed temperature and
        /// humidity sensors always qualify. Other sensors qualify only if they are generic inputs
        /// (per UsesCalibrationUnitOfMeasure) and the caller says they measure temperature,
        /// humidity or oxidation-reduction potential.
        /// </summary>
        public static bool AllowProportionalControl(this ParticleSensor particleSensor, DataPointMetric? dataPointMetric = null)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.AmbientHumidity:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.SolutionTemperature:
                    return true;
            }

            // Without a metric a generic input can't be classified, so it is refused.
            if (dataPointMetric == null)
            {
                return false;
            }
            // The metric only counts for generic inputs: SoilTemperature with metric Temperature
            // returns false, because UsesCalibrationUnitOfMeasure is false for it.
            switch (dataPointMetric)
            {
                case DataPointMetric.Temperature:
                case DataPointMetric.Humidity:
                case DataPointMetric.OxidationReductionPotential:
                    return particleSensor.UsesCalibrationUnitOfMeasure();
            }

            return false;
        }

        /// <summary>
        /// Turns an analog sensor into its zero-based channel number 0..23, or -1 for anything that
        /// is not analog. It is the inverse of GetAnalogInput and is what ToDescription and
        /// ToAbbreviated use to number analog inputs.
        /// </summary>
        public static sbyte GetAnalogInputIndex(this ParticleSensor particleSensor)
        {
            if (particleSensor >= ParticleSensor.AnalogInput1 && particleSensor <= ParticleSensor.AnalogInput8)
            {
                // AnalogInput1..AnalogInput8 are treated as consecutive values, so AnalogInput3
                // gives 3 - 1 = 2.
                return (sbyte)(particleSensor - ParticleSensor.AnalogInput1);
            }

            if (particleSensor >= ParticleSensor.AnalogInput9 && particleSensor <= ParticleSensor.AnalogInput24)
            {
                // The second block continues the numbering at 8: AnalogInput12 gives (12 - 9) + 8
                // = 11, which shows to the user as "Input #12".
                return (sbyte)(particleSensor - ParticleSensor.AnalogInput9 + 8);
            }

            // -1 is the "not analog" marker; the label methods check IsAnalog first, so they never
            // print it.
            return -1;
        }

        /// <summary>
        /// Extension on byte that maps a zero-based channel number to the analog sensor, across the
        /// two analog blocks. Index 2 gives AnalogInput3, index 8 gives AnalogInput9 and index 23
        /// gives AnalogInput24.
        /// </summary>
        public static ParticleSensor GetAnalogInput(this byte index)
        {
            if (index < 8)
            {
                return ParticleSensor.AnalogInput1 + index;
            }

            // Index 8..23 is shifted down by 8 into the second block: index 10 gives AnalogInput9
            // + 2, that is AnalogInput11. Index 24 and above returns None.
            if (index < 24)
            {
                return ParticleSensor.AnalogInput9 + (index - 8);
            }

            return ParticleSensor.None;
        }

        /// <summary>
        /// Maps a zero-based index 0..7 to BacnetInput1..BacnetInput8 with an explicit case for
        /// each, so it does not rely on the enum values being consecutive. Any other index returns
        /// None.
        /// </summary>
        public static ParticleSensor GetBacnetInput(byte index)
        {
            switch (index)
            {
                case 0: return ParticleSensor.BacnetInput1;
                case 1: return ParticleSensor.BacnetInput2;
                case 2: return ParticleSensor.BacnetInput3;
                case 3: return ParticleSensor.BacnetInput4;
                case 4: return ParticleSensor.BacnetInput5;
                case 5: return ParticleSensor.BacnetInput6;
                case 6: return ParticleSensor.BacnetInput7;
                case 7: return ParticleSensor.BacnetInput8;
            }

            return ParticleSensor.None;
        }

        /// <summary>
        /// Maps a zero-based index 0..4 to CurrentLoopInput1..CurrentLoopInput5. Anything above 4
        /// returns None.
        /// </summary>
        public static ParticleSensor GetCurrentLoopInput(byte index)
        {
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    return ParticleSensor.CurrentLoopInput1 + index;

                // Index 4 is named on its own rather than computed as CurrentLoopInput1 + 4, so
                // CurrentLoopInput5 does not have to follow CurrentLoopInput4 in the enum.
                case 4: return ParticleSensor.CurrentLoopInput5;
            }

            return ParticleSensor.None;
        }

        /// <summary>
        /// Maps index 0..7 to ExpansionInput1..ExpansionInput8 by offset from ExpansionInput1, so
        /// those eight values are treated as consecutive; index 8 and up gives None.
        /// </summary>
        public static ParticleSensor GetExpansionInput(byte index)
        {
            if (index < 8)
            {
                return ParticleSensor.ExpansionInput1 + index;
            }

            return ParticleSensor.None;
        }

        /// <summary>
        /// Returns one label per enum value, including None (labelled "None" through the ToString
        /// fallback). Labels are not unique: ExpansionInput1, CurrentLoopInput1 and AnalogInput1
        /// all give "Input #1", so the list can't be used to map text back to a sensor.
        /// </summary>
        public static IList<string> GetDescriptions()
        {
            // Enum.GetValues returns the values sorted by their underlying numbers, not in display
            // order; GetSortId gives the display order.
            var particleSensors = System.Enum.GetValues(typeof(ParticleSensor));
            var items = new List<string>();

            foreach (var particleSensor in particleSensors)
            {
                // Each value comes back boxed as object and has to be cast back to ParticleSensor
                // before ToDescription can be called.
                items.Add(ToDescription((ParticleSensor)particleSensor));
            }

            return items;
        }

        /// <summary>
        /// Gives the largest manual offset allowed for a sensor, in the sensor's own units. It
        /// follows the same two-level lookup as AllowManualAdjustment: the sensor first, then
        /// vendorProduct for the others. 0 means no range is known.
        /// </summary>
        public static float GetManualAdjustmentRange(this ParticleSensor particleSensor, string vendorProduct, DataPointMetric? dataPointMetric = null)
        {
            // The values are ints but the method returns float, so every result is a whole number.
            int temperatureRange = 10;
            int humidityRange = 25;
            int co2Range = 500;
            int parRange = 500;

            // Fixed sensors ignore vendor and metric: SolutionTemperature gives 10,
            // AmbientHumidity 25, AmbientCo2 and Par each 500.
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.SolutionTemperature:
                    return temperatureRange;

                case ParticleSensor.AmbientHumidity:
                    return humidityRange;

                case ParticleSensor.AmbientCo2:
                    return co2Range;

                case ParticleSensor.Par:
                    return parRange;
            }

            // For these two products the first three BACnet inputs are read as temperature,
            // humidity and CO2 in that order; any other input breaks out and returns 0.
            switch (vendorProduct)
            {
                case "EE872O":
                case "AQ2":
                    switch (particleSensor)
                    {
                        case ParticleSensor.BacnetInput1:
                            return temperatureRange;

                        case ParticleSensor.BacnetInput2:
                            return humidityRange;

                        case ParticleSensor.BacnetInput3:
                            return co2Range;
                    }

                    break;
                case "MBS-PRO":
                case "MBS-K30":
                case "MBS-TH":
                case "MBS-S8":
                    // For these products the range comes from the caller's metric rather than the
                    // sensor. A null or unlisted metric gives 0, matching AllowManualAdjustment
                    // refusing those cases.
                    if (dataPointMetric == null)
                    {
                        return 0;
                    }
                    switch (dataPointMetric)
                    {
                        case DataPointMetric.Temperature:
                            return temperatureRange;

                        case DataPointMetric.Humidity:
                            return humidityRange;

                        case DataPointMetric.CarbonDioxideLevel:
                            return co2Range;
                    }

                    return 0;
            }

            // Unknown vendors, a null vendorProduct and BACnet inputs not listed above all end
            // here with 0.
            return 0;
        }

        /// <summary>
        /// Gives the increment for the manual offset control, with the same lookup as
        /// GetManualAdjustmentRange. Unlike the range it never returns 0: every unmatched path
        /// gives basicStep, so callers can divide by it. CO2 has range 500 and step 25, which gives
        /// 20 steps; temperature has range 10 and step 1, which gives 10.
        /// </summary>
        public static float GetManualAdjustmentStepValue(this ParticleSensor particleSensor, string vendorProduct, DataPointMetric? dataPointMetric = null)
        {
            // Ambient humidity uses basicStep (1), not humidityCo2Step, so only CO2 sensors use
            // the step of 25.
            int basicStep = 1;
            int humidityCo2Step = 25;
            int step500 = 5;

            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.AmbientHumidity:
                case ParticleSensor.SolutionTemperature:
                    return basicStep;

                case ParticleSensor.AmbientCo2:
                    return humidityCo2Step;

                case ParticleSensor.Par:
                    return step500;
            }

            // The step for the first two products is 1 for BacnetInput1 and BacnetInput2 and 25
            // for BacnetInput3, matching the temperature, humidity and CO2 order used by the range
            // method.
            switch (vendorProduct)
            {
                case "EE872O":
                case "AQ2":
                    switch (particleSensor)
                    {
                        case ParticleSensor.BacnetInput1:
                        case ParticleSensor.BacnetInput2:
                            return basicStep;

                        case ParticleSensor.BacnetInput3:
                            return humidityCo2Step;
                    }

                    break;
                case "MBS-PRO":
                case "MBS-K30":
                case "MBS-TH":
                case "MBS-S8":
                    // With no metric these products fall back to a step of 1, while the range for
                    // the same call is 0.
                    if (dataPointMetric == null)
                    {
                        return basicStep;
                    }
                    switch (dataPointMetric)
                    {
                        case DataPointMetric.Temperature:
                        case DataPointMetric.Humidity:
                            return basicStep;

                        case DataPointMetric.CarbonDioxideLevel:
                            return humidityCo2Step;
                    }

                    return basicStep;
            }

            return basicStep;
        }

        /// <summary>
        /// Gives a short display label for a metric, working from the caller's metric or, when that
        /// is null, from the sensor. It returns null when neither gives a listed metric, as for an
        /// analog input with no metric.
        /// </summary>
        public static string GetShortName(this ParticleSensor particleSensor, DataPointMetric? dataPointMetric)
        {
            // Only a null metric triggers the fallback: passing DataPointMetric.None explicitly
            // skips it and returns null even for AmbientTemperature.
            dataPointMetric = dataPointMetric ?? particleSensor.GetDataPointMetric();

            switch (dataPointMetric)
            {
                case DataPointMetric.Temperature: return "Temp";
                case DataPointMetric.Humidity: return "RH";
                case DataPointMetric.VaporPressureDeficit: return "VPD";
                case DataPointMetric.LightLevel: return "Light";
                case DataPointMetric.CarbonDioxideLevel: return "CO₂";
                case DataPointMetric.ReactiveOxygenSpecies: return "ROS";
                case DataPointMetric.TotalDissolvedSolids: return "TDS";
                case DataPointMetric.Acidity: return "pH";
                case DataPointMetric.FloatLevel: return "Tank";
                case DataPointMetric.FlowRate: return "Flow";
                case DataPointMetric.BatteryLevel: return "Battery";
                case DataPointMetric.WaterContent: return "VWC";
                case DataPointMetric.ElectricalConductivity: return "EC";
                case DataPointMetric.Voltage: return "Volts";
                case DataPointMetric.ElectricCurrent: return "Current";
                case DataPointMetric.ElectricalResistance: return "Resistance";
                case DataPointMetric.SwitchState: return "Switch";
                case DataPointMetric.DissolvedOxygen: return "O₂";
                case DataPointMetric.VaporPressure: return "VP";
                case DataPointMetric.AtmosphericPressure: return "Atmosphere";
                case DataPointMetric.WindDirection: return "Wind Direction";
                case DataPointMetric.WindSpeed: return "Wind Speed";
                case DataPointMetric.Par: return "PAR";
                case DataPointMetric.Precipitation: return "Precip";
                case DataPointMetric.AirVelocity: return "Air Velocity";
            }

            // ReactiveOxygenSpecies, ElectricalResistance and AirVelocity have labels above but
            // are never produced by GetDataPointMetric, so they are reached only when the caller
            // passes them.
            return null;
        }

        /// <summary>
        /// Gives the metric a fixed sensor measures. Numbered and serial variants share their
        /// family's metric: all six soil EC sensors and SoilSalinity give ElectricalConductivity.
        /// Analog, current loop, BACnet and expansion inputs, and None, give DataPointMetric.None,
        /// because for those the metric comes from the caller.
        /// </summary>
        public static DataPointMetric GetDataPointMetric(this ParticleSensor particleSensor)
        {
            var dataPointMetric = DataPointMetric.None;
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.SolutionTemperature:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.SoilTemperature1:
                case ParticleSensor.SoilTemperature2:
                case ParticleSensor.SoilTemperature3:
                case ParticleSensor.SoilTemperature4:
                case ParticleSensor.OutsideTemperature:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.SoilTemperatureSerial:
                    dataPointMetric = DataPointMetric.Temperature;
                    break;

                case ParticleSensor.AmbientHumidity:
                case ParticleSensor.OutsideHumidity:
                    dataPointMetric = DataPointMetric.Humidity;
                    break;

                case ParticleSensor.VaporPressureDeficit:
                    dataPointMetric = DataPointMetric.VaporPressureDeficit;
                    break;

                case ParticleSensor.LightLevel:
                    dataPointMetric = DataPointMetric.LightLevel;
                    break;

                case ParticleSensor.AmbientCo2:
                    dataPointMetric = DataPointMetric.CarbonDioxideLevel;
                    break;

                case ParticleSensor.SolutionTds:
                    dataPointMetric = DataPointMetric.TotalDissolvedSolids;
                    break;

                case ParticleSensor.SolutionPh:
                case ParticleSensor.SolutionPh2:
                    dataPointMetric = DataPointMetric.Acidity;
                    break;

                case ParticleSensor.SolutionFloat:
                    dataPointMetric = DataPointMetric.FloatLevel;
                    break;

                case ParticleSensor.FlowRate:
                    dataPointMetric = DataPointMetric.FlowRate;
                    break;

                case ParticleSensor.BatteryLevel:
                    dataPointMetric = DataPointMetric.BatteryLevel;
                    break;

                case ParticleSensor.SoilMoisture:
                case ParticleSensor.SoilMoisture1:
                case ParticleSensor.SoilMoisture2:
                case ParticleSensor.SoilMoisture3:
                case ParticleSensor.SoilMoisture4:
                case ParticleSensor.SoilMoisture5:
                case ParticleSensor.SoilMoistureSerial:
                    dataPointMetric = DataPointMetric.WaterContent;
                    break;

                case ParticleSensor.SoilSalinity:
                case ParticleSensor.SoilEc1:
                case ParticleSensor.SoilEc2:
                case ParticleSensor.SoilEc3:
                case ParticleSensor.SoilEc4:
                case ParticleSensor.SoilEcSerial:
                    dataPointMetric = DataPointMetric.ElectricalConductivity;
                    break;

                case ParticleSensor.Switch1:
                case ParticleSensor.Switch2:
                case ParticleSensor.Switch3:
                    dataPointMetric = DataPointMetric.SwitchState;
                    break;

                case ParticleSensor.OutsideAtmosphericPressure:
                    dataPointMetric = DataPointMetric.AtmosphericPressure;
                    break;

                case ParticleSensor.WindDirection:
                    dataPointMetric = DataPointMetric.WindDirection;
                    break;

                case ParticleSensor.WindSpeed:
                    dataPointMetric = DataPointMetric.WindSpeed;
                    break;

                case ParticleSensor.Par:
                    dataPointMetric = DataPointMetric.Par;
                    break;

                case ParticleSensor.Precipitation:
                    dataPointMetric = DataPointMetric.Precipitation;
                    break;

                case ParticleSensor.Amperage:
                    dataPointMetric = DataPointMetric.ElectricCurrent;
                    break;

                case ParticleSensor.Voltage:
                    dataPointMetric = DataPointMetric.Voltage;
                    break;

                case ParticleSensor.DissolvedOxygen:
                    dataPointMetric = DataPointMetric.DissolvedOxygen;
                    break;

                case ParticleSensor.OutsideVaporPressure:
                    dataPointMetric = DataPointMetric.VaporPressure;
                    break;
            }

            return dataPointMetric;
        }

        /// <summary>
        /// Gives the native unit of a fixed sensor or input type. Temperatures are always
        /// Fahrenheit here, and CO2 and TDS share PartsPerMillion. Unmatched sensors fall to the
        /// default branch, which sorts out the generic input families.
        /// </summary>
        public static UnitOfMeasure GetUnitOfMeasure(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.SolutionTemperature:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.SoilTemperature1:
                case ParticleSensor.SoilTemperature2:
                case ParticleSensor.SoilTemperature3:
                case ParticleSensor.SoilTemperature4:
                case ParticleSensor.OutsideTemperature:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.SoilTemperatureSerial:
                    return UnitOfMeasure.Fahrenheit;

                case ParticleSensor.AmbientHumidity:
                case ParticleSensor.BatteryLevel:
                case ParticleSensor.SoilMoisture:
                case ParticleSensor.SoilMoisture1:
                case ParticleSensor.SoilMoisture2:
                case ParticleSensor.SoilMoisture3:
                case ParticleSensor.SoilMoisture4:
                case ParticleSensor.SoilMoisture5:
                case ParticleSensor.DissolvedOxygen:
                case ParticleSensor.OutsideHumidity:
                case ParticleSensor.SoilMoistureSerial:
                    return UnitOfMeasure.Percentage;

                case ParticleSensor.AmbientCo2:
                    return UnitOfMeasure.PartsPerMillion;

                case ParticleSensor.SolutionPh:
                case ParticleSensor.SolutionPh2:
                    return UnitOfMeasure.pH;

                case ParticleSensor.SolutionTds:
                    return UnitOfMeasure.PartsPerMillion;

                case ParticleSensor.SolutionFloat:
                    return UnitOfMeasure.HighLow;

                case ParticleSensor.LightLevel:
                    return UnitOfMeasure.Lux;

                case ParticleSensor.OutsideVaporPressure:
                case ParticleSensor.OutsideAtmosphericPressure:
                    return UnitOfMeasure.kPa;

                case ParticleSensor.WindDirection:
                    return UnitOfMeasure.Angle;

                case ParticleSensor.WindSpeed:
                    return UnitOfMeasure.MetersPerSecond;

                case ParticleSensor.Precipitation:
                    return UnitOfMeasure.MillimetersPerHour;

                case ParticleSensor.Par:
                    return UnitOfMeasure.PPFD;

                case ParticleSensor.SoilSalinity:
                case ParticleSensor.SoilEc1:
                case ParticleSensor.SoilEc2:
                case ParticleSensor.SoilEc3:
                case ParticleSensor.SoilEc4:
                case ParticleSensor.SoilEcSerial:
                    return UnitOfMeasure.EC;

                case ParticleSensor.VaporPressureDeficit:
                    return UnitOfMeasure.kPa;

                default:
                    // Analog inputs report volts like the Voltage sensor; IsAnalog is a range
                    // test, so it can't be a case label and is checked here instead.
                    if (IsAnalog(particleSensor) || particleSensor == ParticleSensor.Voltage)
                    {
                        return UnitOfMeasure.Volts;
                    }
                    // After the volts test: current loops give milliamps, Amperage amperes,
                    // switches and expansion inputs on/off, and FlowRate gallons per minute.
                    switch (particleSensor)
                    {
                        case ParticleSensor.CurrentLoopInput1:
                        case ParticleSensor.CurrentLoopInput2:
                        case ParticleSensor.CurrentLoopInput3:
                        case ParticleSensor.CurrentLoopInput4:
                        case ParticleSensor.CurrentLoopInput5:
                            return UnitOfMeasure.Milliamps;

                        case ParticleSensor.Amperage:
                            return UnitOfMeasure.Amperes;

                        case ParticleSensor.Switch1:
                        case ParticleSensor.Switch2:
                        case ParticleSensor.Switch3:
                        case ParticleSensor.ExpansionInput1:
                        case ParticleSensor.ExpansionInput2:
                        case ParticleSensor.ExpansionInput3:
                        case ParticleSensor.ExpansionInput4:
                        case ParticleSensor.ExpansionInput5:
                        case ParticleSensor.ExpansionInput6:
                        case ParticleSensor.ExpansionInput7:
                        case ParticleSensor.ExpansionInput8:
                            return UnitOfMeasure.OnOff;

                        case ParticleSensor.FlowRate:
                            return UnitOfMeasure.GallonsPerMinute;
                    }
                    // BACnet inputs, None and any sensor not listed anywhere end up with no unit.
                    return UnitOfMeasure.None;

            }
        }

        /// <summary>
        /// Gives a sensor's position in display order, to be used as a sort key. The list is
        /// rebuilt on every call, so each lookup costs one allocation plus a linear search over 92
        /// entries. Sensors not in the list get int.MaxValue so they sort after all listed ones.
        /// </summary>
        public static int GetSortId(this ParticleSensor particleSensor)
        {
            // Fixed entries come first, at indices 0..46, starting with None at 0; generic inputs
            // are then appended in their own blocks.
            var list = new List<ParticleSensor>
            {
                ParticleSensor.None,
                ParticleSensor.AmbientTemperature,
                ParticleSensor.AmbientTemperature2,
                ParticleSensor.AmbientHumidity,
                ParticleSensor.VaporPressureDeficit,
                ParticleSensor.AmbientCo2,
                ParticleSensor.LightLevel,
                ParticleSensor.OutsideTemperature,
                ParticleSensor.OutsideHumidity,
                ParticleSensor.OutsideVaporPressure,
                ParticleSensor.OutsideAtmosphericPressure,
                ParticleSensor.WindDirection,
                ParticleSensor.WindSpeed,
                ParticleSensor.Par,
                ParticleSensor.Precipitation,
                ParticleSensor.BatteryLevel,
                ParticleSensor.SolutionTemperature,
                ParticleSensor.SolutionPh,
                ParticleSensor.SolutionPh2,
                ParticleSensor.SolutionTds,
                ParticleSensor.DissolvedOxygen,
                ParticleSensor.FlowRate,
                ParticleSensor.SolutionFloat,
                ParticleSensor.Switch1,
                ParticleSensor.Switch2,
                ParticleSensor.Switch3,
                ParticleSensor.SoilMoisture,
                ParticleSensor.SoilMoisture1,
                ParticleSensor.SoilMoisture2,
                ParticleSensor.SoilMoisture3,
                ParticleSensor.SoilMoisture4,
                ParticleSensor.SoilMoisture5,
                ParticleSensor.SoilMoistureSerial,
                ParticleSensor.SoilTemperature,
                ParticleSensor.SoilTemperature1,
                ParticleSensor.SoilTemperature2,
                ParticleSensor.SoilTemperature3,
                ParticleSensor.SoilTemperature4,
                ParticleSensor.SoilTemperatureSerial,
                ParticleSensor.SoilEc1,
                ParticleSensor.SoilEc2,
                ParticleSensor.SoilEc3,
                ParticleSensor.SoilEc4,
                ParticleSensor.SoilEcSerial,
                ParticleSensor.SoilSalinity,
                ParticleSensor.Voltage,
                ParticleSensor.Amperage
            };

            // Expansion inputs 1..8 take indices 47..54.
            for (byte i = 0; i < 8; i++)
            {
                list.Add(GetExpansionInput(i));
            }

            // Analog inputs 1..24 take indices 55..78, so AnalogInput9 (from index 8) sorts at 63.
            for (byte i = 0; i < 24; i++)
            {
                list.Add(GetAnalogInput(i));
            }

            // Current loop inputs 1..5 take indices 79..83; every index 0..4 gives a real sensor,
            // so no None is appended.
            for (byte i = 0; i < 5; i++)
            {
                list.Add(GetCurrentLoopInput(i));
            }

            // BACnet inputs 1..8 take indices 84..91, the end of the display order.
            for (byte i = 0; i < 8; i++)
            {
                list.Add(GetBacnetInput(i));
            }

            // IndexOf returns the first match, so if a value were appended twice the earlier
            // position would count.
            var index = list.IndexOf(particleSensor);
            
            if (index > -1)
            {
                return index;
            }

            // int.MaxValue, rather than -1, puts unlisted sensors last in an ascending sort.
            return int.MaxValue;
        }

        /// <summary>
        /// True for both analog blocks, AnalogInput1..8 and AnalogInput9..24. It uses the same
        /// ranges as GetAnalogInputIndex, so a value is analog exactly when that index is not -1.
        /// </summary>
        public static bool IsAnalog(this ParticleSensor particleSensor)
        {
            if (particleSensor >= ParticleSensor.AnalogInput1 && particleSensor <= ParticleSensor.AnalogInput8)
            {
                return true;
            }

            if (particleSensor >= ParticleSensor.AnalogInput9 && particleSensor <= ParticleSensor.AnalogInput24)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the eight BACnet inputs.
        /// </summary>
        public static bool IsBacnet(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.BacnetInput1:
                case ParticleSensor.BacnetInput2:
                case ParticleSensor.BacnetInput3:
                case ParticleSensor.BacnetInput4:
                case ParticleSensor.BacnetInput5:
                case ParticleSensor.BacnetInput6:
                case ParticleSensor.BacnetInput7:
                case ParticleSensor.BacnetInput8:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True for sensors with on/off readings: the eight expansion inputs, the three switches
        /// and the solution float. These match the sensors GetUnitOfMeasure gives OnOff or HighLow.
        /// </summary>
        public static bool IsBinary(this ParticleSensor selectedParticleSensor)
        {
            switch (selectedParticleSensor)
            {
                case ParticleSensor.ExpansionInput1:
                case ParticleSensor.ExpansionInput2:
                case ParticleSensor.ExpansionInput3:
                case ParticleSensor.ExpansionInput4:
                case ParticleSensor.ExpansionInput5:
                case ParticleSensor.ExpansionInput6:
                case ParticleSensor.ExpansionInput7:
                case ParticleSensor.ExpansionInput8:
                case ParticleSensor.SolutionFloat:
                case ParticleSensor.Switch1:
                case ParticleSensor.Switch2:
                case ParticleSensor.Switch3:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rules are allowed for every sensor except Amperage and Voltage, including None and all
        /// generic inputs.
        /// </summary>
        public static bool IsEligibleForRules(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.Amperage:
                case ParticleSensor.Voltage:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a sensor belongs to the environmental group. Six fixed ambient sensors
        /// always do. A generic input does when the caller's metric is temperature, humidity, CO2,
        /// light or VPD. Outside sensors such as OutsideTemperature are not included.
        /// </summary>
        public static bool IsEnvironmental(this ParticleSensor particleSensor, DataPointMetric? dataPointMetric)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.AmbientHumidity:
                case ParticleSensor.AmbientCo2:
                case ParticleSensor.LightLevel:
                case ParticleSensor.VaporPressureDeficit:
                case ParticleSensor.AmbientTemperature2:
                    return true;
            }

            // Fixed sensors outside the list are refused before the metric is looked at, so
            // SoilTemperature with metric Temperature returns false.
            if (!particleSensor.UsesCalibrationUnitOfMeasure() || dataPointMetric == null)
            {
                return false;
            }

            switch (dataPointMetric)
            {
                case DataPointMetric.Temperature:
                case DataPointMetric.Humidity:
                case DataPointMetric.CarbonDioxideLevel:
                case DataPointMetric.LightLevel:
                case DataPointMetric.VaporPressureDeficit:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether a sensor belongs to the nutrient-solution group, with the same
        /// fixed-list-then-metric pattern as IsEnvironmental. A generic input with metric
        /// Temperature returns true both here and in IsEnvironmental.
        /// </summary>
        public static bool IsNutrients(this ParticleSensor particleSensor, DataPointMetric? dataPointMetric)
        {
            switch (particleSensor)
            {
                case ParticleSensor.SolutionTemperature:
                case ParticleSensor.SolutionPh:
                case ParticleSensor.SolutionTds:
                case ParticleSensor.SolutionFloat:
                case ParticleSensor.FlowRate:
                case ParticleSensor.SolutionPh2:
                    return true;
            }

            // A generic input needs a metric to be classified; with null it is not counted as a
            // nutrient sensor.
            if (!particleSensor.UsesCalibrationUnitOfMeasure() || dataPointMetric == null)
            {
                return false;
            }

            switch (dataPointMetric)
            {
                case DataPointMetric.Temperature:
                case DataPointMetric.Acidity:
                case DataPointMetric.TotalDissolvedSolids:
                case DataPointMetric.FloatLevel:
                case DataPointMetric.FlowRate:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Matches exactly the sensors GetDataPointMetric maps to Temperature and GetUnitOfMeasure
        /// maps to Fahrenheit; a generic input measuring temperature is not included.
        /// </summary>
        public static bool IsTemperatureSensor(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.SolutionTemperature:
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.SoilTemperature1:
                case ParticleSensor.SoilTemperature2:
                case ParticleSensor.SoilTemperature3:
                case ParticleSensor.SoilTemperature4:
                case ParticleSensor.OutsideTemperature:
                case ParticleSensor.AmbientTemperature2:
                case ParticleSensor.SoilTemperatureSerial:
                    return true;

            }

            return false;
        }

        /// <summary>
        /// True for the numbered soil sensors 1..4 of each kind and their serial variants. The
        /// unnumbered SoilMoisture, SoilTemperature and SoilSalinity return false, and so does
        /// SoilMoisture5.
        /// </summary>
        public static bool IsSensorWithSerialNumber(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.SoilEc1:
                case ParticleSensor.SoilEc2:
                case ParticleSensor.SoilEc3:
                case ParticleSensor.SoilEc4:
                case ParticleSensor.SoilEcSerial:
                case ParticleSensor.SoilMoisture1:
                case ParticleSensor.SoilMoisture2:
                case ParticleSensor.SoilMoisture3:
                case ParticleSensor.SoilMoisture4:
                case ParticleSensor.SoilMoistureSerial:
                case ParticleSensor.SoilTemperature1:
                case ParticleSensor.SoilTemperature2:
                case ParticleSensor.SoilTemperature3:
                case ParticleSensor.SoilTemperature4:
                case ParticleSensor.SoilTemperatureSerial:
                    return true;

            }

            return false;
        }

        /// <summary>
        /// SoilSalinity is not included even though it shares the ElectricalConductivity metric and
        /// EC unit.
        /// </summary>
        public static bool IsSoilEcSensor(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.SoilEc1:
                case ParticleSensor.SoilEc2:
                case ParticleSensor.SoilEc3:
                case ParticleSensor.SoilEc4:
                case ParticleSensor.SoilEcSerial:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Covers all seven soil moisture values, including the unnumbered one and SoilMoisture5.
        /// </summary>
        public static bool IsSoilMoistureSensor(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.SoilMoisture:
                case ParticleSensor.SoilMoisture1:
                case ParticleSensor.SoilMoisture2:
                case ParticleSensor.SoilMoisture3:
                case ParticleSensor.SoilMoisture4:
                case ParticleSensor.SoilMoisture5:
                case ParticleSensor.SoilMoistureSerial:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True only for CurrentLoopInput1..CurrentLoopInput5.
        /// </summary>
        public static bool IsCurrentLoop(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.CurrentLoopInput1:
                case ParticleSensor.CurrentLoopInput2:
                case ParticleSensor.CurrentLoopInput3:
                case ParticleSensor.CurrentLoopInput4:
                case ParticleSensor.CurrentLoopInput5:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the two pH sensors and TDS return true; all other sensors, including generic
        /// inputs, return false.
        /// </summary>
        public static bool SupportsCalibration(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.SolutionPh:
                case ParticleSensor.SolutionPh2:
                case ParticleSensor.SolutionTds:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives the user-facing name. Names are not unique: expansion, current loop and analog
        /// inputs with the same number all read "Input #N", and serial soil sensors share the
        /// unnumbered name. The complexity warning is suppressed because the mapping is one long
        /// switch.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static string ToDescription(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                    return "Ambient Temperature";
                case ParticleSensor.AmbientTemperature2:
                    return "Ambient Temperature #2";
                case ParticleSensor.AmbientHumidity:
                    return "Ambient Humidity";
                case ParticleSensor.VaporPressureDeficit:
                    return "Vapor Pressure Deficit";
                case ParticleSensor.AmbientCo2:
                    return "Ambient CO2";
                case ParticleSensor.SolutionTemperature:
                    return "Solution Temperature";
                case ParticleSensor.SolutionPh:
                    return "Solution pH";
                case ParticleSensor.SolutionPh2:
                    return "Solution pH #2";
                case ParticleSensor.DissolvedOxygen:
                    return "Dissolved Oxygen";
                case ParticleSensor.SolutionTds:
                    return "Solution TDS";
                case ParticleSensor.FlowRate:
                    return "Flow Rate";
                case ParticleSensor.SolutionFloat:
                    return "Solution Float";
                case ParticleSensor.LightLevel:
                    return "Light Level";
                case ParticleSensor.BatteryLevel:
                    return "Battery Level";
                case ParticleSensor.OutsideTemperature:
                    return "Outside Temperature";
                case ParticleSensor.OutsideHumidity:
                    return "Outside Humidity";
                case ParticleSensor.OutsideVaporPressure:
                    return "Outside Vapor Pressure";
                case ParticleSensor.OutsideAtmosphericPressure:
                    return "Outside Atmospheric Pressure";
                case ParticleSensor.WindDirection:
                    return "Wind Direction";
                case ParticleSensor.WindSpeed:
                    return "Wind Speed";
                case ParticleSensor.Par:
                    return "PAR";
                case ParticleSensor.SoilMoisture:
                    return "Substrate Moisture";
                case ParticleSensor.SoilSalinity:
                    return "Substrate Salinity";
                case ParticleSensor.SoilTemperature:
                    return "Substrate Temperature";
                case ParticleSensor.Switch1:
                    return "Switch #1";
                case ParticleSensor.Switch2:
                    return "Switch #2";
                case ParticleSensor.Switch3:
                    return "Switch #3";
                // Expansion and current loop inputs share a case, so their labels can't be told
                // apart; only the five current loops are covered, which is why expansion inputs
                // 6..8 stand alone.
                case ParticleSensor.ExpansionInput1:
                case ParticleSensor.CurrentLoopInput1:
                    return "Input #1";
                case ParticleSensor.ExpansionInput2:
                case ParticleSensor.CurrentLoopInput2:
                    return "Input #2";
                case ParticleSensor.ExpansionInput3:
                case ParticleSensor.CurrentLoopInput3:
                    return "Input #3";
                case ParticleSensor.ExpansionInput4:
                case ParticleSensor.CurrentLoopInput4:
                    return "Input #4";
                case ParticleSensor.ExpansionInput5:
                case ParticleSensor.CurrentLoopInput5:
                    return "Input #5";
                case ParticleSensor.ExpansionInput6:
                    return "Input #6";
                case ParticleSensor.ExpansionInput7:
                    return "Input #7";
                case ParticleSensor.ExpansionInput8:
                    return "Input #8";
                case ParticleSensor.SoilMoisture1:
                    return "Substrate Moisture #1";
                case ParticleSensor.SoilMoisture2:
                    return "Substrate Moisture #2";
                case ParticleSensor.SoilMoisture3:
                    return "Substrate Moisture #3";
                case ParticleSensor.SoilMoisture4:
                    return "Substrate Moisture #4";
                case ParticleSensor.SoilMoisture5:
                    return "Substrate Moisture #5";
                case ParticleSensor.SoilMoistureSerial:
                    return "Substrate Moisture";
                case ParticleSensor.SoilTemperature1:
                    return "Substrate Temperature #1";
                case ParticleSensor.SoilTemperature2:
                    return "Substrate Temperature #2";
                case ParticleSensor.SoilTemperature3:
                    return "Substrate Temperature #3";
                case ParticleSensor.SoilTemperature4:
                    return "Substrate Temperature #4";
                case ParticleSensor.SoilTemperatureSerial:
                    return "Substrate Temperature";
                case ParticleSensor.SoilEc1:
                    return "Substrate EC #1";
                case ParticleSensor.SoilEc2:
                    return "Substrate EC #2";
                case ParticleSensor.SoilEc3:
                    return "Substrate EC #3";
                case ParticleSensor.SoilEc4:
                    return "Substrate EC #4";
                case ParticleSensor.SoilEcSerial:
                    return "Substrate EC";
            }

            // Analog inputs are numbered from the index: AnalogInput10 has index 9 and reads
            // "Input #10".
            if (IsAnalog(particleSensor))
            {
                var analogInputId = particleSensor.GetAnalogInputIndex();
                return $"Input #{analogInputId + 1}";
            }

            switch (particleSensor)
            {
                case ParticleSensor.BacnetInput1:
                    return "BACnet Input #1";
                case ParticleSensor.BacnetInput2:
                    return "BACnet Input #2";
                case ParticleSensor.BacnetInput3:
                    return "BACnet Input #3";
                case ParticleSensor.BacnetInput4:
                    return "BACnet Input #4";
                case ParticleSensor.BacnetInput5:
                    return "BACnet Input #5";
                case ParticleSensor.BacnetInput6:
                    return "BACnet Input #6";
                case ParticleSensor.BacnetInput7:
                    return "BACnet Input #7";
                case ParticleSensor.BacnetInput8:
                    return "BACnet Input #8";
                // None and any value with no label fall back to the enum name, so this method
                // never returns null.
                default:
                    return particleSensor.ToString();
            }
        }

        /// <summary>
        /// True for analog, current loop and BACnet inputs, whose meaning comes from a
        /// caller-supplied metric. AllowProportionalControl, IsEnvironmental and IsNutrients use it
        /// to decide whether that metric counts. Expansion inputs return false.
        /// </summary>
        public static bool UsesCalibrationUnitOfMeasure(this ParticleSensor particleSensor)
        {
            if (IsAnalog(particleSensor))
            {
                return true;
            }

            switch (particleSensor)
            {
                case ParticleSensor.CurrentLoopInput1:
                case ParticleSensor.CurrentLoopInput2:
                case ParticleSensor.CurrentLoopInput3:
                case ParticleSensor.CurrentLoopInput4:
                case ParticleSensor.CurrentLoopInput5:
                case ParticleSensor.BacnetInput1:
                case ParticleSensor.BacnetInput2:
                case ParticleSensor.BacnetInput3:
                case ParticleSensor.BacnetInput4:
                case ParticleSensor.BacnetInput5:
                case ParticleSensor.BacnetInput6:
                case ParticleSensor.BacnetInput7:
                case ParticleSensor.BacnetInput8:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives a compact code for a sensor; no two sensors listed here share a code. It returns
        /// null for None and for the unnumbered SoilMoisture, SoilTemperature and SoilSalinity, so
        /// callers must handle a missing code.
        /// </summary>
        public static string ToAbbreviated(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                    return "at";
                case ParticleSensor.AmbientTemperature2:
                    return "at2";
                case ParticleSensor.AmbientHumidity:
                    return "ah";
                case ParticleSensor.VaporPressureDeficit:
                    return "vpd";
                case ParticleSensor.AmbientCo2:
                    return "c";
                case ParticleSensor.SolutionTemperature:
                    return "st";
                case ParticleSensor.SolutionPh:
                    return "p";
                case ParticleSensor.SolutionPh2:
                    return "p2";
                case ParticleSensor.SolutionTds:
                    return "t";
                case ParticleSensor.DissolvedOxygen:
                    return "do";
                case ParticleSensor.FlowRate:
                    return "fr";
                case ParticleSensor.SolutionFloat:
                    return "f";
                case ParticleSensor.Switch1:
                    return "sw1";
                case ParticleSensor.Switch2:
                    return "sw2";
                case ParticleSensor.Switch3:
                    return "sw3";
                case ParticleSensor.BatteryLevel:
                    return "bl";
                case ParticleSensor.LightLevel:
                    return "ll";
                case ParticleSensor.OutsideTemperature:
                    return "ot";
                case ParticleSensor.OutsideHumidity:
                    return "oh";
                case ParticleSensor.OutsideVaporPressure:
                    return "ov";
                case ParticleSensor.OutsideAtmosphericPressure:
                    return "oa";
                case ParticleSensor.WindDirection:
                    return "wd";
                case ParticleSensor.WindSpeed:
                    return "ws";
                case ParticleSensor.Precipitation:
                    return "pc";
                case ParticleSensor.Par:
                    return "pr";
                case ParticleSensor.SoilMoisture1:
                    return "sm1";
                case ParticleSensor.SoilMoisture2:
                    return "sm2";
                case ParticleSensor.SoilMoisture3:
                    return "sm3";
                case ParticleSensor.SoilMoisture4:
                    return "sm4";
                case ParticleSensor.SoilMoisture5:
                    return "sm5";
                case ParticleSensor.SoilMoistureSerial:
                    return "sms";
                case ParticleSensor.SoilTemperature1:
                    return "st1";
                case ParticleSensor.SoilTemperature2:
                    return "st2";
                case ParticleSensor.SoilTemperature3:
                    return "st3";
                case ParticleSensor.SoilTemperature4:
                    return "st4";
                case ParticleSensor.SoilTemperatureSerial:
                    return "sts";
                case ParticleSensor.SoilEc1:
                    return "se1";
                case ParticleSensor.SoilEc2:
                    return "se2";
                case ParticleSensor.SoilEc3:
                    return "se3";
                case ParticleSensor.SoilEc4:
                    return "se4";
                case ParticleSensor.SoilEcSerial:
                    return "ses";
                case ParticleSensor.Voltage:
                    return "v";
                case ParticleSensor.Amperage:
                    return "a";
                case ParticleSensor.ExpansionInput1:
                    return "gp1";
                case ParticleSensor.ExpansionInput2:
                    return "gp2";
                case ParticleSensor.ExpansionInput3:
                    return "gp3";
                case ParticleSensor.ExpansionInput4:
                    return "gp4";
                case ParticleSensor.ExpansionInput5:
                    return "gp5";
                case ParticleSensor.ExpansionInput6:
                    return "gp6";
                case ParticleSensor.ExpansionInput7:
                    return "gp7";
                case ParticleSensor.ExpansionInput8:
                    return "gp8";
            }

            // Analog codes are "a" plus the one-based channel, so AnalogInput3 gives "a3"; these
            // stay distinct from the plain "a" used for Amperage.
            if (IsAnalog(particleSensor))
            {
                var analogInputId = particleSensor.GetAnalogInputIndex();
                return $"a{analogInputId + 1}";
            }

            switch (particleSensor)
            {
                case ParticleSensor.CurrentLoopInput1:
                    return "cl1";
                case ParticleSensor.CurrentLoopInput2:
                    return "cl2";
                case ParticleSensor.CurrentLoopInput3:
                    return "cl3";
                case ParticleSensor.CurrentLoopInput4:
                    return "cl4";
                case ParticleSensor.CurrentLoopInput5:
                    return "cl5";
                case ParticleSensor.BacnetInput1:
                    return "b1";
                case ParticleSensor.BacnetInput2:
                    return "b2";
                case ParticleSensor.BacnetInput3:
                    return "b3";
                case ParticleSensor.BacnetInput4:
                    return "b4";
                case ParticleSensor.BacnetInput5:
                    return "b5";
                case ParticleSensor.BacnetInput6:
                    return "b6";
                case ParticleSensor.BacnetInput7:
                    return "b7";
                case ParticleSensor.BacnetInput8:
                    return "b8";
                // Unlike ToDescription there is no name fallback here, so unmatched values give
                // null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Groups sensors into the broader SensorType. Numbered and serial variants collapse into
        /// one type: AmbientTemperature2 gives AmbientTemperature and SolutionPh2 gives SolutionPh.
        /// Analog, current loop, BACnet and None give SensorType.None.
        /// </summary>
        public static SensorType GetSensorType(this ParticleSensor particleSensor)
        {
            switch (particleSensor)
            {
                case ParticleSensor.AmbientTemperature:
                case ParticleSensor.AmbientTemperature2:
                    return SensorType.AmbientTemperature;
                case ParticleSensor.AmbientHumidity:
                    return SensorType.AmbientHumidity;
                case ParticleSensor.VaporPressureDeficit:
                    return SensorType.VaporPressureDeficit;
                case ParticleSensor.AmbientCo2:
                    return SensorType.AmbientCo2;
                case ParticleSensor.LightLevel:
                    return SensorType.LightLevel;
                case ParticleSensor.Par:
                    return SensorType.Par;
                case ParticleSensor.OutsideTemperature:
                    return SensorType.OutsideTemperature;
                case ParticleSensor.OutsideHumidity:
                    return SensorType.OutsideHumidity;
                case ParticleSensor.OutsideVaporPressure:
                    return SensorType.OutsideVaporPressure;
                case ParticleSensor.OutsideAtmosphericPressure:
                    return SensorType.OutsideAtmosphericPressure;
                case ParticleSensor.WindDirection:
                    return SensorType.WindDirection;
                case ParticleSensor.WindSpeed:
                    return SensorType.WindSpeed;
                case ParticleSensor.Precipitation:
                    return SensorType.Precipitation;
                case ParticleSensor.SolutionTemperature:
                    return SensorType.SolutionTemperature;
                case ParticleSensor.SolutionPh:
                case ParticleSensor.SolutionPh2:
                    return SensorType.SolutionPh;
                case ParticleSensor.SolutionTds:
                    return SensorType.SolutionTds;
                case ParticleSensor.DissolvedOxygen:
                    return SensorType.DissolvedOxygen;
                case ParticleSensor.FlowRate:
                    return SensorType.FlowRate;
                case ParticleSensor.SolutionFloat:
                    return SensorType.SolutionFloat;
                case ParticleSensor.SoilMoisture:
                case ParticleSensor.SoilMoisture1:
                case ParticleSensor.SoilMoisture2:
                case ParticleSensor.SoilMoisture3:
                case ParticleSensor.SoilMoisture4:
                case ParticleSensor.SoilMoisture5:
                case ParticleSensor.SoilMoistureSerial:
                    return SensorType.SoilMoisture;
                case ParticleSensor.SoilTemperature:
                case ParticleSensor.SoilTemperature1:
                case ParticleSensor.SoilTemperature2:
                case ParticleSensor.SoilTemperature3:
                case ParticleSensor.SoilTemperature4:
                case ParticleSensor.SoilTemperatureSerial:
                    return SensorType.SoilTemperature;
                case ParticleSensor.SoilEc1:
                case ParticleSensor.SoilEc2:
                case ParticleSensor.SoilEc3:
                case ParticleSensor.SoilEc4:
                case ParticleSensor.SoilEcSerial:
                    return SensorType.SoilEc;
                case ParticleSensor.SoilSalinity:
                    return SensorType.SoilSalinity;

                case ParticleSensor.Voltage:
                    return SensorType.Voltage;
                case ParticleSensor.Amperage:
                    return SensorType.Amperage;
                case ParticleSensor.BatteryLevel:
                    return SensorType.BatteryLevel;
                case ParticleSensor.Switch1:
                case ParticleSensor.Switch2:
                case ParticleSensor.Switch3:
                // Expansion inputs share InputSwitch with the three switches, matching IsBinary
                // except for SolutionFloat, which keeps its own type.
                case ParticleSensor.ExpansionInput1:
                case ParticleSensor.ExpansionInput2:
                case ParticleSensor.ExpansionInput3:
                case ParticleSensor.ExpansionInput4:
                case ParticleSensor.ExpansionInput5:
                case ParticleSensor.ExpansionInput6:
                case ParticleSensor.ExpansionInput7:
                case ParticleSensor.ExpansionInput8:
                    return SensorType.InputSwitch;
            }

            return SensorType.None;
        }
    }
}
