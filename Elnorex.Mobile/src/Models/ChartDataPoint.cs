/*
 * One point of a date-time chart: the time on the horizontal axis, the value on the vertical one.
 * The chart series bind XValue and YValue by name.
 */
using System;

namespace Elnorex.Mobile.Models
{
    public class ChartDataPoint
    {
        public ChartDataPoint(DateTime xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public DateTime? XValue { get; set; }

        public double YValue { get; set; }
    }
}
