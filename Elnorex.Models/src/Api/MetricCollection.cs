/*
 * Wraps a batch of metric records sent in one payload.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class MetricCollection
    {
        public IEnumerable<MetricRequest> Records { get; set; }
    }
}
