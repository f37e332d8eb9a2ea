/*
 * Byte-sized pump kind with None = 0 and two members numbered 1 and 2.
 */
namespace Elnorex.Models.Operational
{
    public enum PumpType : byte
    {
        None = 0,
        Seko,
        Etatron
    }
}
