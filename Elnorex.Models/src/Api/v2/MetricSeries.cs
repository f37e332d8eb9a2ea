/*
 * Extends the metric query with a required start and end time and a bucket interval.
 * IntervalInMinutes defaults to 60. The multi variant takes its entity ids as strings rather than
 * Guids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api.v2
{
    public class BaseMetricSeriesQuery : BaseMetricQuery
    {
        public BaseMetricSeriesQuery()
        {
            IntervalInMinutes = 60;
        }
        [Required]
        public DateTime Start { get; set; }
        [Required]
        public DateTime End { get; set; }
        [Required]
        public int IntervalInMinutes { get; set; }
    }
    public class MultiMetricSeriesQuery : BaseMetricSeriesQuery
    {
        [Required]
        public IEnumerable<string> EntityIds { get; set; }
    }
}
