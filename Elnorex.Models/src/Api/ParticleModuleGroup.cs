/*
 * Groups a list of string identifiers with a schedule of ParticleScheduleNode entries and an
 * unsigned value. Every member is marked Required for model validation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ParticleModuleGroup
    {
        [Required]
        public string sn { get; set; }

        [Required]
        public IEnumerable<string> msn { get; set; }

        [Required]
        public IEnumerable<ParticleScheduleNode> s { get; set; }

        [Required]
        public uint st { get; set; }
    }
}
