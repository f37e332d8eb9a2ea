/*
 * Chart kinds numbered 0 to 6 (the lowercase ones 0 to 4), with linechart as the default.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
namespace Elnorex.Models.Reports
{
    public enum GraphType
    {
        linechart = 0,
        TimeSeries = linechart,
        barchart = 1,
        Bar = barchart,
        summary = 2,
        stackedbarchart = 3,
        piechart = 4,

        /// <summary>
        /// Graphs with no counterpart above, numbered from 5.
        /// </summary>
        Box = 5,
        Gauge = 6,
    }
}
