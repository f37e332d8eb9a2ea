using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// These are bit flags, combined with |; for example, P1Interval | EcSteering is 5. None (0)
    /// means no bit is set. A new member needs the next power of two, 16.
    /// </summary>
    [Flags]
    public enum CSPCopilotLocks : byte
    {
        None = 0,
        P1Interval = 1,
        P1Quantity = 2,
        EcSteering = 4,
        FieldCapacity = 8,
    }

    public static class CSPCopilotLocksExtensions
    {
        public static string ToDescription(this CSPCopilotLocks locks)
        {
            switch(locks)
            {
                case CSPCopilotLocks.P1Interval:
                    return "P1 Interval";
                case CSPCopilotLocks.P1Quantity:
                    return "P1 Quantity";
                case CSPCopilotLocks.EcSteering:
                    return "EC Steering";
                default:
                    return locks.ToString();
            }
        }
    }
}
