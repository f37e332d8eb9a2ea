/*
 * Immutable schedule point pairing a moment with a byte throttle, both set only by the
 * constructor.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ScheduleNode
    {
        public DateTime DateTime { get; }
        public byte Throttle { get; }

        public ScheduleNode(DateTime dateTime, byte throttle)
        {
            DateTime = dateTime;
            Throttle = throttle;
        }
    }
}
