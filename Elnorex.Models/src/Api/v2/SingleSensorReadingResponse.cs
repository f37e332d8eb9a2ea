/*
 * Carries one sensor reading with its range and labels; Type and UOM are typed as Object, so any
 * value can be assigned.
 */
using System;

namespace Elnorex.Models.Api.v2
{
    public class SingleSensorReadingResponse
    {
        public Guid? Id { get; set; }
        public string Name { get; set; }
        public Object Type { get; set; }
        public decimal Value { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public Object UOM { get; set; }
        public string SensorTypeName { get; set; }
    }
}
