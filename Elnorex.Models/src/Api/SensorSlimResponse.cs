/*
 * The least the API sends for a sensor: its id, name and particle sensor.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class SensorSlimResponse
    {
        /// <summary>
        /// Guid is nullable, so Required rejects a missing id.
        /// </summary>
        [Required]
        public Guid? Guid { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        [Required]
        public Operational.ParticleSensor ParticleSensor { get; set; }
    }
}
