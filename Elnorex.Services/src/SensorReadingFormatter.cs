/*
 * Turns sensor readings into display text: converts them into the user's units through the
 * ISensorReadingConverter, rounds them to the precision of their unit and appends the unit's
 * suffix. On/off units are shown by name (ON/OFF, FULL/LOW).
 */
using System;
using System.Globalization;
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    public class SensorReadingFormatter : ISensorReadingFormatter
    {
        /// <summary>
        /// Does both the unit conversion and the choice of suffix, and this class only rounds and
        /// joins their results.
        /// </summary>
        private readonly ISensorReadingConverter _sensorReadingConverter;

        public SensorReadingFormatter(ISensorReadingConverter sensorReadingConverter)
        {
            _sensorReadingConverter = sensorReadingConverter;
        }

        /// <summary>
        /// A null converted value becomes 0 through GetValueOrDefault, so some text is always
        /// returned. Rounding uses the unit the converter reports back, and the suffix is asked for
        /// separately with the same inputs.
        /// </summary>
        public string ConvertAndFormat(decimal reading, ParticleSensor particleSensor = ParticleSensor.Unknown, UnitOfMeasure? calibrationUnitOfMeasure = null, DataPointMetric? calibrationDataPointMetric = null)
        {
            var value = _sensorReadingConverter.GetConvertedValue(reading, particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric, out var unitOfMeasure).GetValueOrDefault();
            var suffix = _sensorReadingConverter.GetSuffix(particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric);

            return Format(value, unitOfMeasure, suffix);
        }

        /// <summary>
        /// Does the same conversion as ConvertAndFormat but returns only the rounded number, with
        /// no suffix and no on/off names.
        /// </summary>
        public string Convert(decimal reading, ParticleSensor particleSensor = ParticleSensor.Unknown, UnitOfMeasure? calibrationUnitOfMeasure = null, DataPointMetric? calibrationDataPointMetric = null)
        {
            var value = _sensorReadingConverter.GetConvertedValue(reading, particleSensor, calibrationUnitOfMeasure, calibrationDataPointMetric, out var unitOfMeasure).GetValueOrDefault();

            return formatNumber(value, unitOfMeasure);
        }

        /// <summary>
        /// The reading is taken as already in display units, with no conversion; only the sensor's
        /// unit and suffix are looked up.
        /// </summary>
        public string Format(decimal reading, ParticleSensor particleSensor)
        {
            return Format(reading, _sensorReadingConverter.GetUnitOfMeasureForParticleSensor(particleSensor), _sensorReadingConverter.GetSuffix(particleSensor));
        }

        public string Format(decimal reading, UnitOfMeasure unitOfMeasure, string suffix = null)
        {
            // On/off units skip both rounding and suffix, and their name comes from
            // BinaryReadingConverter.
            if (isOnOff(unitOfMeasure))
            {
                return BinaryReadingConverter.GetName(reading, unitOfMeasure);
            }

            // A null suffix falls back to the unit's own, while an empty string is kept, so
            // passing "" gives a bare number.
            return formatNumber(reading, unitOfMeasure) + (suffix ?? _sensorReadingConverter.GetSuffix(unitOfMeasure));
        }

        public string GetConvertedFormattedThreshold(ComparisonType comparisonType, decimal threshold, ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure = null)
        {
            // A given unit is passed together with the sensor's metric so the converter can
            // convert from it; without a unit both stay null.
            return $"{getComparisonName(comparisonType)} {ConvertAndFormat(threshold, particleSensor, unitOfMeasure, unitOfMeasure.HasValue ? particleSensor.GetDataPointMetric() : (DataPointMetric?)null)}";
        }

        public string GetFormattedThreshold(ComparisonType comparisonType, decimal threshold, ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, string suffix)
        {
            // Unlike GetConvertedFormattedThreshold, the threshold is shown as given, and a
            // supplied unit wins over the sensor's own.
            var formatted = unitOfMeasure.HasValue ? Format(threshold, unitOfMeasure.Value, suffix) : Format(threshold, particleSensor);

            return $"{getComparisonName(comparisonType)} {formatted}";
        }

        private static string getComparisonName(ComparisonType comparisonType)
        {
            // Any comparison other than Above reads as Below.
            return comparisonType == ComparisonType.Above ? "Above" : "Below";
        }

        private static bool isOnOff(UnitOfMeasure unitOfMeasure)
        {
            // These four units are shown by name through BinaryReadingConverter instead of as
            // numbers.
            return unitOfMeasure == UnitOfMeasure.Binary
                || unitOfMeasure == UnitOfMeasure.OnOff
                || unitOfMeasure == UnitOfMeasure.BinaryOff
                || unitOfMeasure == UnitOfMeasure.VoltOnOff;
        }

        private static string formatNumber(decimal value, UnitOfMeasure unitOfMeasure)
        {
            var precision = unitOfMeasure.Precision();

            // Midpoints round away from zero, and F pads to the same number of digits. With
            // precision 1, 2.25 becomes "2.3" and 2 becomes "2.0". The decimal separator follows
            // the current culture.
            return Math.Round(value, precision, MidpointRounding.AwayFromZero).ToString("F" + precision, CultureInfo.CurrentCulture);
        }
    }
}
