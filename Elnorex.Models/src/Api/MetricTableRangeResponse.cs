/*
 * Tabular metric result over a time range. Headers holds the column timestamps, and each row holds
 * one metric's values, with null where a value is absent.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class MetricTableRangeResponse
    {
        public MetricTableRangeResponse()
        {
            Rows = new List<MetricDataResponse>();
        }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public IEnumerable<DateTime> Headers { get; set; }
        public List<MetricDataResponse>  Rows { get; private set; }

        /// <summary>
        /// Rows has a private setter and starts empty, so outside code adds rows through this
        /// method. The data sequence is stored as given, and its length is not checked against
        /// Headers.
        /// </summary>
        public void AppendRow(string name, IEnumerable<double?> data)
        {
            Rows.Add(new MetricDataResponse{MetricName = name, Data = data});
        }
    }


    public class MetricDataResponse
    {
        public string MetricName { get; set; }
        public IEnumerable<double?> Data { get; set; }
    }
}
