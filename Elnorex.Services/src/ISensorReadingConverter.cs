/*
 * Converts sensor values between units of measure and supplies display suffixes and valid ranges.
 * Four settable properties hold the chosen units for temperature, TDS, VPD and light level.
 * Conversions are keyed by a ParticleSensor, a BacnetDevice, or an explicit calibration unit and
 * metric. Overloads with an out parameter also report the resulting unit. GetUnconvertedValue
 * mirrors the sensor, BACnet and calibration-keyed forms of GetConvertedValue, and three lookups
 * return a unit for a metric, a sensor or a setpoint option.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    public interface ISensorReadingConverter
    {
        UnitOfMeasure TemperatureUnitOfMeasure { get; set; }
        UnitOfMeasure TdsUnitOfMeasure { get; set; }
        UnitOfMeasure VpdUnitOfMeasure { get; set; }
        UnitOfMeasure LightLevelUnitOfMeasure { get; set; }

        /// <summary>
        /// Returns a unit derived from a unit and metric pair.
        /// </summary>
        UnitOfMeasure GetConvertedUnitOfMeasure(UnitOfMeasure unitOfMeasure, DataPointMetric dataPointMetric);

        decimal GetConvertedValue(decimal value, ParticleSensor particleSensor, bool useDelta = false);
        decimal GetConvertedValue(decimal value, BacnetDevice bacnetDevice, bool useDelta = false);
        decimal GetConvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric);
        decimal GetConvertedValue(decimal value, ParticleSensor particleSensor, out UnitOfMeasure unitOfMeasure, bool useDelta = false);
        decimal GetConvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, out UnitOfMeasure unitOfMeasure, bool useDelta = false);
        /// <summary>
        /// Accepts a nullable reading and nullable calibration, so optional readings need no
        /// separate path. The result is nullable as well.
        /// </summary>
        decimal? GetConvertedValue(decimal? value, ParticleSensor particleSensor, UnitOfMeasure? calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, bool useDelta = false);
        decimal? GetConvertedValue(decimal? value, ParticleSensor particleSensor, UnitOfMeasure? calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, out UnitOfMeasure unitOfMeasure, bool useDelta = false);

        /// <summary>
        /// Takes nullable unit and metric and may return no value.
        /// </summary>
        decimal? GetGroupedConvertedValue(decimal value, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric);

        /// <summary>
        /// Converts between two explicitly named units rather than using the unit properties.
        /// </summary>
        decimal? GetConvertedValue(decimal value, UnitOfMeasure fromUoM, UnitOfMeasure toUoM, DataPointMetric? dataPointMetric);

        string GetSuffix(ParticleSensor particleSensor);
        string GetSuffix(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric);
        string GetSuffix(UnitOfMeasure unitOfMeasure);

        decimal GetMinRange(ParticleSensor particleSensor);
        decimal GetMinRange(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric);
        decimal GetMinRange(UnitOfMeasure unitOfMeasure);

        decimal GetMaxRange(ParticleSensor particleSensor);
        decimal GetMaxRange(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, DataPointMetric? dataPointMetric);
        /// <summary>
        /// The unit comes first here and the sensor is nullable, which differs from the other
        /// GetMaxRange overloads and from GetMinRange(UnitOfMeasure).
        /// </summary>
        decimal GetMaxRange(UnitOfMeasure unitOfMeasure, ParticleSensor? particleSensor);

        decimal GetUnconvertedValue(decimal value, ParticleSensor particleSensor, bool useDelta = false);
        decimal GetUnconvertedValue(decimal value, ParticleSensor particleSensor, out UnitOfMeasure unitOfMeasure, bool useDelta = false);
        /// <summary>
        /// Unlike the BACnet overload with an out unit, this one has no useDelta parameter.
        /// </summary>
        decimal GetUnconvertedValue(decimal value, BacnetDevice bacnetDevice);
        decimal GetUnconvertedValue(decimal value, BacnetDevice bacnetDevice, out UnitOfMeasure unitOfMeasure, bool useDelta = false);
        decimal GetUnconvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, bool useDelta = false);
        decimal GetUnconvertedValue(decimal value, UnitOfMeasure calibrationUnitOfMeasure, DataPointMetric? calibrationDataPointMetric, out UnitOfMeasure unitOfMeasure, bool useDelta = false);

        UnitOfMeasure GetUnitOfMeasureForDataPointMetric(DataPointMetric dataPointMetric);
        UnitOfMeasure GetUnitOfMeasureForParticleSensor(ParticleSensor particleSensor);
        UnitOfMeasure GetUnitOfMeasureFromSetpointOption(SetpointVariables option);

        /// <summary>
        /// The dictionary type is fully qualified because this file does not import
        /// System.Collections.Generic.
        /// </summary>
        void SetUnitsFromQuerystring(System.Collections.Generic.IDictionary<string, string> querystringValues);
    }
}
