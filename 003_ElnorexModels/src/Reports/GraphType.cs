/*
 * Lowercase chart kinds numbered 0 to 4, with linechart as the default.
 */
namespace Elnorex.Models.Reports
{
    public enum GraphType
    {
        linechart = 0,
        barchart = 1,
        summary = 2,
        stackedbarchart = 3,
        piechart = 4
    }
}
