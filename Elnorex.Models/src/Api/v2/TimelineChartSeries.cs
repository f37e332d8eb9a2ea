/*
 * Shapes chart data as named series, each holding readings with a string x, a list of long y
 * values and free-form metadata.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api.v2
{
    public class TimelineChartSeries
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<TimelineChartReading> Data { get; set; }
    }

    public class TimelineChartReading
    {
        public string x { get; set; }
        public List<long> y { get; set; }
        public string Metadata { get; set; }
    }
}
