/*
 * Turns an operational Sensor's calibration numbers into a compact payload keyed by the numeric
 * ParticleSensor value. CreateFromEntity copies all three optional numbers unchanged.
 */
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ParticleSensor
    {
        [Required]
        public int id { get; set; }
        public float? s2 { get; set; }
        public float? s { get; set; }
        public float? i { get; set; }

        public static ParticleSensor CreateFromEntity(Operational.Sensor sensor)
        {
            var particleSensor = new ParticleSensor
                {
                    id = (int) sensor.ParticleSensor, 
                    s2 = sensor.CalibrationSlope2, 
                    s = sensor.CalibrationSlope,
                    i = sensor.CalibrationIntercept
                };
            return particleSensor;
        }

        /// <summary>
        /// Serializers that honour the ShouldSerialize pattern, such as Json.NET, drop s and i when
        /// null. s2 has no such method, so it is written even when null.
        /// </summary>
        public bool ShouldSerializes()
        {
            return s.HasValue;
        }

        public bool ShouldSerializei()
        {
            return i.HasValue;
        }
    }
}
