/*
 * Byte plot style: Series = 0 is the default, and OnOff = 1.
 */
namespace Elnorex.Models.Operational
{
    public enum PlotType : byte
    {
        Series = 0,
        OnOff = 1
    }
}
