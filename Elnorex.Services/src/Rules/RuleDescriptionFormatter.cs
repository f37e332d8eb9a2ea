/*
 * Builds English sentences that describe automation rules: sensor alerts, sensor triggers, device
 * schedules, timers and camera snapshot schedules. Each public method computes fragments and fills
 * a Documentation resource format string with them, so the argument order must match that string's
 * placeholders. The fragments are a time-window prefix chosen from DayNightOption, a device phrase
 * from GetDescriptionDeviceName, a comparison verb and a formatted threshold. Binary readings get
 * "is" plus a state name from BinaryReadingConverter, while numeric readings get "exceeds" or
 * "falls below" plus a value from ISensorReadingFormatter. The two injected formatters are the
 * only instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Resources;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;

namespace Elnorex.Services.Rules
{
    public class RuleDescriptionFormatter : IRuleDescriptionFormatter
    {
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly IDateTimeFormatter _dateTimeFormatter;

        public RuleDescriptionFormatter(ISensorReadingFormatter sensorReadingFormatter, IDateTimeFormatter dateTimeFormatter)
        {
            _sensorReadingFormatter = sensorReadingFormatter;
            _dateTimeFormatter = dateTimeFormatter;
        }

        /// <summary>
        /// The comparisonType argument is always non-null here, so it decides the verb and the null
        /// comparisonName is never parsed for it.
        /// </summary>
        public string GetActiveAlertDescription(DayNightOption dayNightOption, string sensorName, ParticleSensor particleSensor,
            UnitOfMeasure? unitOfMeasure, string suffix, decimal threshold, ComparisonType comparisonType, TimeSpan? minimumDuration)
        {
            string comparisonTypeDescription;
            var formattedValue = getFormattedValueWithComparisonTypeDescription(particleSensor, unitOfMeasure, suffix, threshold, comparisonType, null, out comparisonTypeDescription);

            // A null duration fragment is rendered by string.Format as an empty string, so a rule
            // with no minimum duration simply ends after the value.
            return string.Format(Documentation.ActiveSensorAlertDescription, sensorName, comparisonTypeDescription, formattedValue, getMinimumDurationDescription(minimumDuration));
        }

        /// <summary>
        /// Passes a null comparisonType, so the verb comes from parsing comparisonName through
        /// GetComparisonTypeFromDescription.
        /// </summary>
        public string GetAlertDescription(DayNightOption dayNightOption, TimeSpan? startTime, TimeSpan? endTime, string sensorName, ParticleSensor particleSensor,
            UnitOfMeasure? unitOfMeasure, string suffix, decimal threshold, string comparisonName, TimeSpan? minimumDuration)
        {
            string comparisonTypeDescription;
            var formattedValue = getFormattedValueWithComparisonTypeDescription(particleSensor, unitOfMeasure, suffix, threshold, null,
                comparisonName, out comparisonTypeDescription);
            string timeConstraints = null;

            // Each prefix ends in "An" or "an" so the resource sentence reads on from it. An enum
            // value outside these four cases leaves timeConstraints null, and no prefix is
            // printed. For Custom, a missing start or end time is formatted as TimeSpan.Zero.
            switch (dayNightOption)
            {
                case DayNightOption.Anytime:
                    timeConstraints = "An";
                    break;
                case DayNightOption.Day:
                    timeConstraints = "During the day, an";
                    break;
                case DayNightOption.Night:
                    timeConstraints = "During the night, an";
                    break;
                case DayNightOption.Custom:
                    var formattedStartTime = _dateTimeFormatter.Format(startTime ?? default(TimeSpan));
                    var formattedEndTime = _dateTimeFormatter.Format(endTime ?? default(TimeSpan));
                    timeConstraints = $"From {formattedStartTime} to {formattedEndTime}, an";
                    break;
            }

            return string.Format(Documentation.SensorAlertDescription, timeConstraints, sensorName, comparisonTypeDescription, formattedValue, getMinimumDurationDescription(minimumDuration));
        }

        private static string getComparisonTypeDescription(ComparisonType comparisonType)
        {
            // Only Above maps to "exceeds"; every other value reads as "falls below".
            return comparisonType == ComparisonType.Above ? "exceeds" : "falls below";
        }

        /// <summary>
        /// Picks one of three paths. The DirySet and Present units always give "is" plus a state
        /// name. Any other unit gives a numeric value formatted with that unit and suffix. With no
        /// unit, the sensor kind decides. An explicit comparisonType wins over comparisonName.
        /// Example: unit null, sensor Smoke gives "is" plus the name of the threshold state. Unit
        /// null, another sensor and comparisonName "Above" gives "exceeds" plus the threshold
        /// formatted for that sensor.
        /// </summary>
        private string getFormattedValueWithComparisonTypeDescription(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure,
            string suffix, decimal threshold, ComparisonType? comparisonType, string comparisonName, out string comparisonTypeDescription)
        {
            string formattedValue = null;
            comparisonTypeDescription = null;

            // A null unitOfMeasure fails both lifted comparisons and falls through to the
            // sensor-kind check. This check runs first so these two units never reach numeric
            // formatting.
            if (unitOfMeasure == UnitOfMeasure.DirySet || unitOfMeasure == UnitOfMeasure.Present)
            {
                comparisonTypeDescription = "is";
                formattedValue = BinaryReadingConverter.GetName(comparisonName, threshold, particleSensor);
                return formattedValue;
            }

            if (unitOfMeasure != null)
            {
                comparisonTypeDescription = getComparisonTypeDescription(comparisonType ??
                                                                         GetComparisonTypeFromDescription(
                                                                             comparisonName));
                formattedValue = _sensorReadingFormatter.Format(threshold, unitOfMeasure.Value, suffix);
            }
            else
            {
                // When no unit is given, these ParticleSensor kinds are described by a named state
                // rather than a number.
                if (particleSensor == ParticleSensor.Wireless ||
                    particleSensor == ParticleSensor.Refrigeration ||
                    particleSensor == ParticleSensor.Door ||
                    particleSensor == ParticleSensor.Freezer ||
                    particleSensor == ParticleSensor.Flooded ||
                    particleSensor == ParticleSensor.Glass ||
                    particleSensor == ParticleSensor.HighCycleRate ||
                    particleSensor == ParticleSensor.LightLevel ||
                    particleSensor == ParticleSensor.Motion ||
                    particleSensor == ParticleSensor.Smoke ||
                    particleSensor == ParticleSensor.PowerOutage ||
                    particleSensor == ParticleSensor.Tamper)
                {
                    comparisonTypeDescription = "is";
                    formattedValue = BinaryReadingConverter.GetName(comparisonName, threshold, particleSensor);
                }
                else
                {
                    comparisonTypeDescription = getComparisonTypeDescription(comparisonType ??
                                                                             GetComparisonTypeFromDescription(
                                                                                 comparisonName));
                    formattedValue = _sensorReadingFormatter.Format(threshold, particleSensor);
                }
            }

            return formattedValue;
        }

        private static string getMinimumDurationDescription(TimeSpan? minimumDuration)
        {
            // Both null and zero yield null, which adds no suffix. The leading space matters
            // because the resource placeholder directly follows the preceding value.
            return minimumDuration.GetValueOrDefault() == default(TimeSpan) ? null : " for at least " + minimumDuration?.ToFriendlyString();
        }

        public string GetCameraScheduleDescription(string cameraName, TimeSpan snapshotTime)
        {
            // Midnight today plus the offset gives a DateTime. Unlike the other methods, it goes
            // straight into string.Format, so its rendering comes from the resource placeholder
            // and current culture, not from _dateTimeFormatter.
            var formattedTime = DateTime.Today.Add(snapshotTime);

            return string.Format(Documentation.CameraScheduleDescription, cameraName, formattedTime);
        }

        public static ComparisonType GetComparisonTypeFromDescription(string description)
        {
            // The match is exact and case-sensitive, so "above", null or any other text all map to
            // Below.
            return description == "Above" ? ComparisonType.Above : ComparisonType.Below;
        }

        public static string GetDescriptionDeviceName(DayNightOption dayNightOption,
            bool isAdaptiveLightDimming, ICollection<string> deviceNames)
        {
            // The phrase opens the sentence only when no time prefix precedes it. That happens for
            // Anytime without adaptive dimming, and only then is the generic phrase capitalised.
            var isBeginningOfSentence = dayNightOption == DayNightOption.Anytime && !isAdaptiveLightDimming;
            var firstDeviceName = deviceNames.FirstOrDefault();
            // A null first entry counts as no device even if more entries follow, so the singular
            // phrase wins over the plural check. A null collection throws from FirstOrDefault.
            if (firstDeviceName == null)
            {
                if (!isBeginningOfSentence)
                    return "the selected device";
                return "The selected device";
            }

            if (deviceNames.Count > 1)
            {
                if (!isBeginningOfSentence)
                    return "the selected devices";
                return "The selected devices";
            }

            // Exactly one name is returned unchanged, with no capitalisation applied. For example,
            // ["Pump"] gives "Pump", while ["A","B"] with Day gives "the selected devices".
            return firstDeviceName;
        }

        public string GetScheduleDescription(ICollection<string> deviceNames, DayOfWeek daysOfWeek,
            TimeSpan startTime, TimeSpan endTime)
        {
            var isEveryday = daysOfWeek == DayOfWeek.Everyday;
            var formattedStartTime = DateTime.Today.Add(startTime);
            var formattedEndTime = DateTime.Today.Add(endTime);
            // Anytime with no dimming is passed because the device phrase always starts this
            // sentence, so the generic phrase is capitalised.
            var deviceDescription = GetDescriptionDeviceName(DayNightOption.Anytime, false, deviceNames);
            // Only the Everyday value is replaced by a word; any other value uses the enum's
            // ToString text.
            var daysDescription = isEveryday ? "everyday" : daysOfWeek.ToString();

            return string.Format(Documentation.DeviceScheduleDescription, deviceDescription, daysDescription,
                _dateTimeFormatter.Format(formattedStartTime), _dateTimeFormatter.Format(formattedEndTime));
        }

        public string GetSensorTriggerDescription(SensorTrigger sensorTrigger)
        {
            string sentenceFormat = null;
            string timeConstraints = null;
            var deviceDescription = GetDescriptionDeviceName(sensorTrigger.DayNightOption,
                sensorTrigger.IsAdaptiveLightDimming, sensorTrigger.DeviceNames);
            string comparisonTypeDescription = null;
            string formattedValue = null;
            string formattedResetThreshold = null;
            string minRunDurationDescription = null;

            // Anytime has no case, so timeConstraints stays null and the device phrase leads the
            // sentence. The other prefixes end with ", " and run on into the lower-case device
            // phrase.
            switch (sensorTrigger.DayNightOption)
            {
                case DayNightOption.Day:
                    timeConstraints = "During the day, ";
                    break;
                case DayNightOption.Night:
                    timeConstraints = "During the night, ";
                    break;
                case DayNightOption.Custom:
                    var formattedStartTime = _dateTimeFormatter.Format(sensorTrigger.StartTime ?? default(TimeSpan));
                    var formattedEndTime = _dateTimeFormatter.Format(sensorTrigger.EndTime ?? default(TimeSpan));
                    timeConstraints = $"From {formattedStartTime} to {formattedEndTime}, ";
                    break;
            }

            var sensor = sensorTrigger.Sensor;
            // The unit comes from the particle sensor. A sensor calibrated on
            // RelativeHumidityLevel is then forced to Present, which switches it to state-name
            // wording below.
            var unitOfMeasure = SensorReadingConverter.GetBinaryUnitOfMeasureForParticleSensor(sensorTrigger.ParticleSensor);
            if (sensor != null)
            {
                if (sensor.CalibrationDataPointMetric == DataPointMetric.RelativeHumidityLevel)
                {
                    unitOfMeasure = UnitOfMeasure.Present;
                }
            }

            // Binary units format both the value and the reset threshold as state names. The
            // default path is numeric and takes its verb from ComparisonName. A sensor with a
            // calibration unit uses that unit and its ReadingSuffix. A missing sensor or a missing
            // calibration unit falls back to formatting by particle sensor.
            switch (unitOfMeasure)
            {
                case UnitOfMeasure.DirySet:
                    comparisonTypeDescription = "is";
                    formattedValue = BinaryReadingConverter.GetName(sensorTrigger.ComparisonName, sensorTrigger.Value, sensorTrigger.ParticleSensor);
                    formattedResetThreshold = BinaryReadingConverter.GetName(sensorTrigger.ResetThreshold, UnitOfMeasure.DirySet);
                    break;
                case UnitOfMeasure.Present:
                    comparisonTypeDescription = "is";
                    formattedValue = BinaryReadingConverter.GetName(sensorTrigger.ComparisonName, sensorTrigger.Value, sensorTrigger.ParticleSensor);
                    formattedResetThreshold = BinaryReadingConverter.GetName(sensorTrigger.ResetThreshold, UnitOfMeasure.Present);
                    break;
                default:
                    comparisonTypeDescription = GetComparisonTypeFromDescription(sensorTrigger.ComparisonName) == ComparisonType.Above ? "exceeds" : "falls below";

                    if (sensor != null)
                    {
                        if (sensor.CalibrationUnitOfMeasure != null)
                        {
                            formattedValue = _sensorReadingFormatter.Format(sensorTrigger.Value,
                                sensor.CalibrationUnitOfMeasure.Value, sensor.ReadingSuffix);
                            formattedResetThreshold = _sensorReadingFormatter.Format(sensorTrigger.ResetThreshold,
                                sensor.CalibrationUnitOfMeasure.Value, sensor.ReadingSuffix);
                        }
                        else
                        {
                            formattedValue = _sensorReadingFormatter.Format(sensorTrigger.Value, sensorTrigger.ParticleSensor);
                            formattedResetThreshold = _sensorReadingFormatter.Format(sensorTrigger.ResetThreshold, sensorTrigger.ParticleSensor);
                        }
                    }
                    else
                    {
                        formattedValue = _sensorReadingFormatter.Format(sensorTrigger.Value, sensorTrigger.ParticleSensor);
                        formattedResetThreshold = _sensorReadingFormatter.Format(sensorTrigger.ResetThreshold, sensorTrigger.ParticleSensor);
                    }
                    break;
            }

            // Builds the run-length fragment from whichever of the two bounds is set, or leaves it
            // null when neither is. The values are interpolated with their default ToString, not
            // ToFriendlyString.
            if (sensorTrigger.MinRunDuration != null && sensorTrigger.MaxRunDuration != null)
            {
                minRunDurationDescription = $" for at least {sensorTrigger.MinRunDuration} and up to {sensorTrigger.MaxRunDuration}";
            }
            else if (sensorTrigger.MinRunDuration != null)
            {
                minRunDurationDescription = $" for at least {sensorTrigger.MinRunDuration}";
            }
            else if (sensorTrigger.MaxRunDuration != null)
            {
                minRunDurationDescription = $" for up to {sensorTrigger.MaxRunDuration}";
            }

            // The sentence is chosen in priority order: light level, then adaptive dimming, then
            // override, then a positive minimum duration, then the plain form. An earlier match
            // ignores later flags, so a light-level trigger never shows its minimum duration.
            if (sensorTrigger.IsLightLevelTrigger)
            {
                sentenceFormat = Documentation.LightLevelSensorTriggerDescription;
            }
            else if (sensorTrigger.IsAdaptiveLightDimming)
            {
                sentenceFormat = Documentation.AdaptiveLightDimmingDescription;
            }
            else if (sensorTrigger.IsOverride)
            {
                sentenceFormat = Documentation.SensorTriggerOverrideDescription;
            }
            else if (sensorTrigger.MinimumDuration != null && sensorTrigger.MinimumDuration > default(TimeSpan))
            {
                // This branch returns early because its last argument is MinimumDuration rather
                // than the reset threshold that every other format receives.
                return string.Format(Documentation.SensorTriggerMinimumDurationDescription, timeConstraints, deviceDescription,
                    minRunDurationDescription, sensorTrigger.SensorName, comparisonTypeDescription, formattedValue, sensorTrigger.MinimumDuration);
            }
            else
            {
                sentenceFormat = Documentation.SensorTriggerDescription;
            }

            return string.Format(sentenceFormat, timeConstraints, deviceDescription, minRunDurationDescription,
                sensorTrigger.SensorName, comparisonTypeDescription, formattedValue, formattedResetThreshold);
        }

        public string GetTimerDescription(DayNightOption dayNightOption, TimeSpan? startTime, TimeSpan? endTime,
            ICollection<string> deviceNames, TimeSpan frequency, TimeSpan duration)
        {
            string timeConstraints = null;
            // Dimming is always false for timers, so capitalisation of a generic device phrase
            // depends only on dayNightOption.
            var deviceDescription = GetDescriptionDeviceName(dayNightOption, false, deviceNames);

            switch (dayNightOption)
            {
                case DayNightOption.Day:
                    timeConstraints = "During the day, ";
                    break;
                case DayNightOption.Night:
                    timeConstraints = "During the night, ";
                    break;
                case DayNightOption.Custom:
                    var formattedStartTime = _dateTimeFormatter.Format(startTime ?? default(TimeSpan));
                    var formattedEndTime = _dateTimeFormatter.Format(endTime ?? default(TimeSpan));
                    timeConstraints = $"From {formattedStartTime} to {formattedEndTime}, ";
                    break;
            }

            // Both spans use ToFriendlyString, matching the wording of alert durations.
            var formattedFrequency = frequency.ToFriendlyString();
            var formattedDuration = duration.ToFriendlyString();

            return string.Format(Documentation.DeviceTimerDescription, timeConstraints, deviceDescription, formattedFrequency, formattedDuration);
        }
    }
}
