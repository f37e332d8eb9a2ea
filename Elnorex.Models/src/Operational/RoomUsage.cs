/*
 * Byte room usage: Production = 0 is the default, NonProduction = 1 and Fertigation = 2.
 */
namespace Elnorex.Models.Operational
{
    public enum RoomUsage : byte
    {
        Production = 0,

        NonProduction = 1,

        Fertigation = 2
    }
}
