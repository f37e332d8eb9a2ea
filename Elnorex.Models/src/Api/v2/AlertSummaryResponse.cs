/*
 * Alert state of one sensor: whether it is activated, since when, and its type as a plain integer.
 */
using System;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class AlertSummaryResponse
    {
        public Guid SensorId { get; set; }

        public string SensorName { get; set; }

        public bool IsActivated { get; set; }

        public DateTime ActiveDateTime { get; set; }

        public int SensorType { get; set; }
    }
}
