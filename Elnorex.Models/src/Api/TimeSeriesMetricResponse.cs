/*
 * Chart payload: a list of timestamps in Label plus named series of nullable values. Series are
 * added through AppendSeries and read back through Series, which builds a new list on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class TimeSeriesMetricResponse
    {
        private readonly Dictionary<string, SeriesData> series;

        public TimeSeriesMetricResponse()
        {
            Label = new List<DateTime>();
            series = new Dictionary<string, SeriesData>();
        }


        public List<DateTime> Label { get; set; }

        public List<SeriesData> Series => series.Values.ToList();

        /// <summary>
        /// Keeps the first series given under a name and ignores later ones. The data is copied
        /// into a list right away, and a null name throws.
        /// </summary>
        public void AppendSeries(string name, IEnumerable<double?> data)
        {
            if (!series.ContainsKey(name))
            {
                series.Add(name, new SeriesData(name, data));
            }
        }
    }

    public class SeriesData
    {
        public SeriesData() { }

        public SeriesData(string name, IEnumerable<double?> data)
        {
            Name = name;
            Data = data.ToList();
        }

        public string Name { get; set; }

        public List<double?> Data { get; set; }
    }
}
