/*
 * Holds one schedule entry as a plain model: four required ints, two optional ints, an optional
 * decimal and three required sequences, checked through DataAnnotations.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ParticleDeviceSchedule
    {
        [Required] public int d { get; set; }
        [Required] public int s { get; set; }
        [Required] public int e { get; set; }
        [Required] public int t { get; set; }
        public int? tfi { get; set; }
        public int? tfo { get; set; }
        public decimal? mlpg { get; set; }
        /// <summary>
        /// Required rejects a null sequence; an empty one passes.
        /// </summary>
        [Required] public IEnumerable<int> ad { get; set; }
        [Required] public IEnumerable<int> at { get; set; }
        [Required] public IEnumerable<float> am { get; set; }
    }
}
