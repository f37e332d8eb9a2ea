/*
 * Compact view of a sensor: an optional value, its minimum and maximum bounds, unit, room and
 * alert status.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class SensorReadingSlim
    {
        public Guid SensorId { get; set; }
        public String Name { get; set; }
        public Operational.ParticleSensor ParticleSensor { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public SensorType SensorType { get; set; }
        public SensorGroup SensorGroup { get; set; }
        public Decimal MinValue { get; set; }
        public Decimal MaxValue { get; set; }
        public Decimal? Value { get; set; }

        public Guid? RoomId { get; set; }

        public Boolean IsAlertLive { get; set; }

        public Guid AlertId { get; set; }

        /// <summary>
        /// Generate copies only the identity and type fields from the entity. UnitOfMeasure, Value
        /// and RoomId stay null, MinValue and MaxValue stay 0, IsAlertLive stays false and AlertId
        /// stays Guid.Empty until the caller fills them.
        /// </summary>
        public static SensorReadingSlim Generate(Operational.Sensor sensor)
        {
            var result = new SensorReadingSlim()
            {
                SensorId = sensor.Guid,
                Name = sensor.Name,
                ParticleSensor = sensor.ParticleSensor,
                SensorType = sensor.SensorType,
                SensorGroup = sensor.SensorGroup
            };

            return result;
        }
    }
}
