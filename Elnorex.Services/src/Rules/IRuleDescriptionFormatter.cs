/*
 * Builds the single line of text that describes a rule to the user. Alerts use a day/night option
 * or a time window, a sensor, a threshold with its unit or suffix, a comparison and a minimum
 * duration. The other rules covered are camera snapshot times, device schedules by days of week,
 * sensor triggers, and timers by frequency and duration within an optional window.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;

namespace Elnorex.Services.Rules
{
    public interface IRuleDescriptionFormatter
    {
        string GetActiveAlertDescription(DayNightOption dayNightOption, string sensorName, ParticleSensor particleSensor,
            UnitOfMeasure? unitOfMeasure, string suffix, decimal threshold, ComparisonType comparisonType, TimeSpan? minimumDuration);

        string GetAlertDescription(DayNightOption dayNightOption, TimeSpan? startTime, TimeSpan? endTime, string sensorName, ParticleSensor particleSensor,
            UnitOfMeasure? unitOfMeasure, string suffix, decimal threshold, string comparisonName, TimeSpan? minimumDuration);

        string GetCameraScheduleDescription(string cameraName, TimeSpan snapshotTime);

        string GetScheduleDescription(ICollection<string> deviceNames, DayOfWeek daysOfWeek, TimeSpan startTime, TimeSpan endTime);

        string GetSensorTriggerDescription(SensorTrigger sensorTrigger);

        string GetTimerDescription(DayNightOption dayNightOption, TimeSpan? startTime, TimeSpan? endTime,
            ICollection<string> deviceNames, TimeSpan frequency, TimeSpan duration);
    }
}
