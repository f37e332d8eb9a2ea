/*
 * Converts a device sensor trigger into its API form, copying its schedule and threshold fields
 * and gathering the devices it acts on into one list without duplicates. The list holds the
 * trigger's non-deleted rule devices, followed by the trigger's own Device when there is one.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Api
{
    public class CropSteeringSensorTrigger
    {
        public static CropSteeringSensorTrigger FromDeviceSensorTrigger(Operational.DeviceSensorTrigger trigger)
        {
            var response = new CropSteeringSensorTrigger
            {
                StartTime = trigger.StartTime,
                EndTime = trigger.EndTime,
                Value = trigger.Value,
                ResetThreshold = trigger.ResetThreshold,
                ComparisonType = trigger.ComparisonType,
                Duration = trigger.Duration,
                Frequency = trigger.Frequency,
                IsActive = trigger.IsActive,
                Devices = trigger.RuleDevices.Where(rd => !rd.DeleteTimestamp.HasValue).Select(rd => rd.Device.Guid).ToList(),
            };

            // A trigger with no Device makes this condition false and skips the append.
            if (trigger.Device?.Guid != null)
            {
                response.Devices.Add(trigger.Device.Guid);
            }

            // Distinct keeps first occurrences in order. A Device that is also a live rule device
            // therefore appears once, at its rule-device position.
            response.Devices = response.Devices.Distinct().ToList();
            return response;
        }

        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public decimal? Value { get; set; }
        public decimal? ResetThreshold { get; set; }
        public ComparisonType? ComparisonType { get; set; }
        public TimeSpan? Duration { get; set; }
        public TimeSpan? Frequency { get; set; }
        public bool? IsActive { get; set; } = false;
        public List<Guid> Devices { get; set; } = new List<Guid>();
    }
}
