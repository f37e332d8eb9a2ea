/*
 * Describes rules for display as lists of text lines, working from the app's DeviceResponse
 * models. For a device and a rule group id, it also gives the text of the device's other rules of
 * each kind and tells whether a warning should be shown for its schedules, sensor triggers or
 * timers.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;

namespace Elnorex.Services.Rules
{
    public interface IRulesEvaluator
    {
        IEnumerable<string> GetScheduleDescription(ICollection<DeviceResponse> devices, DayOfWeek daysOfWeek, TimeSpan startTime, TimeSpan endTime);

        IEnumerable<string> GetScheduleOtherRulesDescription(DeviceResponse device, Guid ruleGroupId);

        IEnumerable<string> GetSensorTriggerDescription(SensorTrigger sensorTrigger);

        IEnumerable<string> GetSensorTriggerOtherRulesDescription(DeviceResponse device, Guid ruleGroupId);

        IEnumerable<string> GetTimerDescription(DayNightOption selectedTimeOfDayIndex, TimeSpan? startTime, TimeSpan? endTime, ICollection<DeviceResponse> devices, TimeSpan timeSpan, TimeSpan duration);

        IEnumerable<string> GetTimerOtherRulesDescription(DeviceResponse device, Guid ruleGroupId);

        bool ShowScheduleWarning(DeviceResponse device, Guid ruleGroupId);

        bool ShowSensorTriggerWarning(DeviceResponse device, Guid ruleGroupId);

        bool ShowTimerWarning(DeviceResponse device, Guid ruleGroupId);
    }
}
