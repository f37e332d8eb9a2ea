/*
 * Byte-sized transition kind with None = 0 as the default and Continuous = 1.
 */
namespace Elnorex.Models.Operational
{
    public enum SetpointTransitionType : byte
    {
        None = 0,
        Continuous
    }
}
