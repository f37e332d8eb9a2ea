/*
 * The throttle curve of a light over the controller's current day, from the device's active
 * schedules: each schedule ramps from 0 to its throttle over its fade-in minutes after its start,
 * holds, and ramps back to 0 over its fade-out minutes before its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Container = Elnorex.Services.CloudApi.Models.Container;
using OperationalContainer = Elnorex.Models.Operational.Container;

namespace Elnorex.Services
{
    public class LightFixtureService : ILightFixtureService
    {
        public List<ScheduleNode> GetScheduleNodes(Container controller, Guid deviceId)
        {
            var now = OperationalContainer.GetAdjustedTimestamp(DateTime.UtcNow, controller.TimeZoneOffset,
                controller.TimeZoneObservesDaylightSaving, OperationalContainer.IsTimeZoneInEurope(controller.TimeZoneId));
            var today = now.Date;

            var schedules = controller.Schedules?
                .Where(s => s.DeviceId == deviceId && s.IsActive)
                ?? Enumerable.Empty<DeviceScheduleResponse>();

            // the occurrences that touch today: today's, and yesterday's when it runs past midnight
            var ramps = new List<(DateTime Start, DateTime FullFrom, DateTime FullTo, DateTime End, byte Throttle)>();
            foreach (var schedule in schedules)
            {
                foreach (var day in new[] { today.AddDays(-1), today })
                {
                    // a day is in the schedule when its flag is set: Monday 1, Tuesday 2, ... Sunday 64
                    if (((int)schedule.DaysOfWeek & 1 << ((int)day.DayOfWeek + 6) % 7) == 0)
                    {
                        continue;
                    }

                    var start = day.Add(schedule.StartTime);
                    var end = day.Add(schedule.EndTime);
                    if (end <= start)
                    {
                        end = end.AddDays(1);
                    }

                    var fullFrom = start.AddMinutes(schedule.ThrottleFadeIn ?? 0);
                    var fullTo = end.AddMinutes(-(schedule.ThrottleFadeOut ?? 0));
                    if (fullTo < fullFrom)
                    {
                        fullFrom = fullTo = start.AddTicks((end - start).Ticks / 2);
                    }

                    ramps.Add((start, fullFrom, fullTo, end, schedule.SetpointAdjustedThrottle ?? schedule.Throttle ?? 100));
                }
            }

            var tomorrow = today.AddDays(1);
            var times = ramps.SelectMany(r => new[] { r.Start, r.FullFrom, r.FullTo, r.End })
                .Where(t => t > today && t < tomorrow)
                .Concat(new[] { today, tomorrow })
                .Distinct();

            Func<DateTime, byte> throttle = t => (byte)Math.Round(ramps.Select(r => throttleAt(r, t)).DefaultIfEmpty(0).Max());

            // a step (no fade) shows as two nodes at the same time: the value before it and after it
            var nodes = new List<ScheduleNode>();
            foreach (var time in times.OrderBy(t => t))
            {
                var before = time > today ? throttle(time.AddTicks(-1)) : (byte?)null;
                var after = time < tomorrow ? throttle(time.AddTicks(1)) : (byte?)null;

                if (before.HasValue)
                {
                    nodes.Add(new ScheduleNode(time, before.Value));
                }

                if (after.HasValue && after != before)
                {
                    nodes.Add(new ScheduleNode(time, after.Value));
                }
            }

            return nodes;
        }

        private static double throttleAt((DateTime Start, DateTime FullFrom, DateTime FullTo, DateTime End, byte Throttle) ramp, DateTime time)
        {
            if (time <= ramp.Start || time >= ramp.End)
            {
                return 0;
            }

            if (time < ramp.FullFrom)
            {
                return ramp.Throttle * (time - ramp.Start).TotalSeconds / (ramp.FullFrom - ramp.Start).TotalSeconds;
            }

            if (time > ramp.FullTo)
            {
                return ramp.Throttle * (ramp.End - time).TotalSeconds / (ramp.End - ramp.FullTo).TotalSeconds;
            }

            return ramp.Throttle;
        }
    }
}
