/*
 * Converts a device timer into its API form and derives Quantity, the number of runs between start
 * and end at the timer's frequency.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Api
{
    public class CropSteeringTimer
    {
        public static CropSteeringTimer FromDeviceTimer(Operational.DeviceTimer timer)
        {
            var response = new CropSteeringTimer
            {
                StartTime = timer.StartTime,
                EndTime = timer.EndTime,
                Frequency = timer.Frequency,
                Duration = timer.Duration,
                IsActive = timer.IsActive,
            };

            // An end earlier than the start is read as crossing midnight. For example, start 22:00
            // and end 02:00 give an end of 26:00 and a 4 h span, and at a 30 min frequency that is
            // 14400 / 1800 = 8 runs. Both times must be set, because a null span makes .Value
            // throw.
            TimeSpan? endTime = response.EndTime < response.StartTime ? response.EndTime + new TimeSpan(24, 0, 0) : response.EndTime;
            TimeSpan? delta = endTime - timer.StartTime;
            double deltaInSeconds = delta.Value.TotalSeconds;
            // Ceiling counts a partial last interval. For example, 2 h at a 45 min frequency gives
            // 7200 / 2700 = 2.67, which rounds up to 3.
            response.Quantity = Convert.ToInt32(Math.Ceiling(deltaInSeconds / timer.Frequency.TotalSeconds));
            // Equal start and end give a Quantity of 0, which is raised to 1, so the lowest
            // reported Quantity is 1.
            response.Quantity = response.Quantity == 0 ? 1 : response.Quantity;

            return response;
        }

        public string Description { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public TimeSpan Frequency { get; set; }
        public TimeSpan Duration { get; set; }
        public int Quantity { get; set; }
        public bool IsActive { get; set; }
    }
}
