/*
 * Produces display strings for sensor readings and thresholds. ConvertAndFormat, Convert and
 * GetConvertedFormattedThreshold take raw values plus sensor and optional calibration or unit
 * details. Format and GetFormattedThreshold take values with a known sensor or unit and an
 * optional suffix.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    public interface ISensorReadingFormatter
    {
        /// <summary>
        /// The defaults of ParticleSensor.Unknown and null calibration let a bare reading be
        /// passed.
        /// </summary>
        string ConvertAndFormat(decimal reading, ParticleSensor particleSensor = ParticleSensor.Unknown, UnitOfMeasure? calibrationUnitOfMeasure = null, DataPointMetric? calibrationDataPointMetric = null);
        string Convert(decimal reading, ParticleSensor particleSensor = ParticleSensor.Unknown, UnitOfMeasure? calibrationUnitOfMeasure = null, DataPointMetric? calibrationDataPointMetric = null);
        string Format(decimal reading, ParticleSensor particleSensor);
        string Format(decimal reading, UnitOfMeasure unitOfMeasure, string suffix = null);
        string GetConvertedFormattedThreshold(ComparisonType comparisonType, decimal threshold, ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure = null);
        /// <summary>
        /// Unlike the converted variant, unit and suffix have no defaults and must be supplied.
        /// </summary>
        string GetFormattedThreshold(ComparisonType comparisonType, decimal threshold, ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, string suffix);
    }
}
