/*
 * One timestamped decimal reading.
 */
using System;

namespace Elnorex.Models.Api
{
    public class SensorReading
    {
        public Decimal Value { get; set; }
        public DateTime DateTime { get; set; }
    }
}
