/*
 * Incoming counterpart of SetpointScheduleModel: it takes fade times in minutes and exposes them
 * as seconds, the reverse of the model's conversion, and computes Duration with the same midnight
 * wraparound.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Api.v2
{
    public class SetpointScheduleRequest
    {
        public int? ThrottleFadeIn { get; set; }
        public int? ThrottleFadeOut { get; set; }
        /// <summary>
        /// Minutes times 60, e.g. 2 becomes 120; null passes through as null.
        /// </summary>
        public int? ThrottleFadeInSeconds => ThrottleFadeIn == null ? null : ThrottleFadeIn * 60;
        public int? ThrottleFadeOutSeconds => ThrottleFadeOut == null ? null : ThrottleFadeOut * 60;
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public byte? Intensity { get; set; } // Used for scheduled one-off's
        public bool IsActive { get; set; }
        public SetpointVariables SetPointType { get; set; }

        public TimeSpan Duration
        {
            get
            {
                return EndTime < StartTime ? TimeSpan.FromHours(24) - (StartTime- EndTime) : EndTime - StartTime;
            }
        }
    }
}
