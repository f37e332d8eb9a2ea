using System;

namespace Elnorex.Models.Operational
{
    [Flags]
    public enum CSPCopilotLocks : byte
    {
        P1Interval = 0,
        P1Quantity = 1,
        EcSteering = 2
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
