/*
 * Chart kinds numbered 0 to 6 (the lowercase ones 0 to 4), with linechart as the default.
 */
namespace Elnorex.Models.Reports
{
    public enum GraphType
    {
        linechart = 0,
        barchart = 1,
        summary = 2,
        stackedbarchart = 3,
        piechart = 4,

        /// <summary>
        /// Graphs with no counterpart above, numbered from 5.
        /// </summary>
        Box = 5,
        Gauge = 6,

        /// <summary>
        /// Other names of the charts above.
        /// </summary>
        Bar = barchart,
        TimeSeries = linechart
    }
}
