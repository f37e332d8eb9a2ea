/*
 * Base request for metric queries. EntityType is marked required for data-annotation validation,
 * and SensorRollup starts as None unless the caller sets it. The multiple variant adds a required
 * set of entity Guids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api.v2
{
    public class BaseMetricQuery
    {
        public BaseMetricQuery()
        {
            
            SensorRollup = SensorRollup.None;
        }
        [Required]
        public string EntityType { get; set; }
        public SensorRollup SensorRollup { get; set; }
    }
    public class MultipleMetricQuery : BaseMetricQuery
    {
        [Required]
        public IEnumerable<Guid> EntityIds { get; set; }
    }
}
