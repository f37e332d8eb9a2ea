/*
 * Describes one timed setpoint window: start and end times of day, fade times stored in seconds,
 * an intensity and a setpoint type. Factories build it from raw arguments or from a
 * ScheduleSetPointEntry. CreateNight derives the complementary night window from an existing one
 * by swapping its times. Duration treats an end earlier than the start as crossing midnight.
 */
using Elnorex.Models.Operational;
using Elnorex.Models.Operational.Setpoint;
using System;

namespace Elnorex.Models.Api.v2
{
    public class SetpointScheduleModel
    {
        /// <summary>
        /// Minute view of the stored seconds using integer division, so partial minutes are
        /// dropped: 90 s gives 1 and 59 s gives 0; null stays null.
        /// </summary>
        public int? ThrottleFadeIn => ThrottleFadeInSeconds == null ? null : ThrottleFadeInSeconds / 60;
        public int? ThrottleFadeOut => ThrottleFadeOutSeconds == null ? null : ThrottleFadeOutSeconds / 60;
        public int? ThrottleFadeInSeconds { get; set; }
        public int? ThrottleFadeOutSeconds { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public byte? Intensity { get; set; } // Used for scheduled one-off's
        public bool IsActive { get; set; }
        public SetpointVariables SetPointType { get; set; }

        public TimeSpan Duration
        {
            get
            {
                // Wraps across midnight: start 20:00 and end 06:00 gives 24h − 14h = 10h. Equal
                // times give zero, not 24h.
                return EndTime < StartTime ? TimeSpan.FromHours(24) - (StartTime- EndTime) : EndTime - StartTime;
            }
        }

        /// <summary>
        /// Direct construction always marks the window active, with both fades at zero.
        /// </summary>
        public static SetpointScheduleModel Generate(TimeSpan start, TimeSpan end, SetpointVariables setPointOption, byte intensity)
        {
            return new SetpointScheduleModel
            {
                StartTime = start,
                EndTime = end,
                IsActive = true,
                ThrottleFadeInSeconds = 0,
                ThrottleFadeOutSeconds = 0,
                SetPointType = setPointOption,
                Intensity = intensity
            };
        }

        public static SetpointScheduleModel Generate(ScheduleSetPointEntry entry, SetpointVariables setPointOption)
        {
            // A missing entry yields null rather than an empty schedule, so callers must check the
            // result.
            if (entry == null)
                return null;

            return new SetpointScheduleModel
            {
                StartTime = entry.StartTime,
                EndTime = entry.EndTime,
                IsActive = true,
                ThrottleFadeInSeconds = entry.ThrottleFadeIn,
                ThrottleFadeOutSeconds = entry.ThrottleFadeOut,
                SetPointType = setPointOption,
                Intensity = (byte)entry.Intensity
            };
        }

        /// <summary>
        /// Swapping start and end makes the night the day's complement: a 06:00–20:00 day of 14h
        /// gives a 20:00–06:00 night of 10h through Duration's wraparound. Fades and intensity are
        /// reset to zero, whatever the source had.
        /// </summary>
        public static SetpointScheduleModel CreateNight(SetpointScheduleModel entry)
        {
            if (entry == null)
                return null;

            return new SetpointScheduleModel
            {
                StartTime = entry.EndTime,
                EndTime = entry.StartTime,
                IsActive = true,
                ThrottleFadeInSeconds = 0,
                ThrottleFadeOutSeconds = 0,
                SetPointType = SetpointVariables.NightSchedule,
                Intensity = 0
            };
        }
    }
}
