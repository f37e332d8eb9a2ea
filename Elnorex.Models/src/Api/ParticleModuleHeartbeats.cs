using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// Keeping backwards compat with older modules and newer Particle firmware
    /// </summary>
    public class ParticleModuleHeartbeat
    {
        public string DeviceId { get; set; }
        public string Data { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class ParticleModuleHeartbeats
    {
        [Required]
        public string id { get; set; }
        public string d { get; set; }
        [Required]
        public DateTime ts { get; set; }
    }
}
