/*
 * Asks for the listed metrics over the window from Start to End.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class MetricQueryRequest
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public IEnumerable<MetricRequest> Metrics { get; set; }
    }
}
