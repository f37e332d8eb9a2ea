/*
 * Describes one module error report: two identifying strings, a set of ModuleErrorFlags and a
 * timestamp. Required rejects null or empty strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ParticleModuleError
    {
        [Required]
        public string id { get; set; }

        [Required]
        public string sn { get; set; }

        [Required]
        public ModuleErrorFlags ef { get; set; }

        [Required]
        public DateTime ts { get; set; }
    }
}
