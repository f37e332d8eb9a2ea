/*
 * Byte flag set of module fault conditions; each member is a distinct power of two, so several
 * faults combine in one value.
 */
using System;

namespace Elnorex.Models.Operational
{
    [Flags]
    public enum ModuleErrorFlags : byte
    {
        None = 0,

        /// <summary>
        /// E sensor was active with no sense of current.
        /// </summary>
        ActiveWithNoCurrent = 1,

        /// <summary>
        /// E sensor was supposed to be inactive but the module sensed current.
        /// </summary>
        InactiveWithCurrent = 2,

        /// <summary>
        /// E sensor was commanded on, current was sensed, then the OverCurrentFlag was set by hardware.
        /// </summary>
        OverCurrentFlagSet = 4,

        /// <summary>
        /// Setting every flag gives 63, which fits the byte; PowerLoss | OverCurrent, for example,
        /// is 24.
        /// </summary>
        PowerLoss = 8,

        OverCurrent = 16,

        OverVoltage = 32
    }
}
