/*
 * Holds one sensor trigger as a plain model: required ints, decimals, a string and three
 * sequences, plus optional ints, flags and a decimal, checked through DataAnnotations.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ParticleDeviceSensorTrigger
    {
        [Required] public int o { get; set; }
        /// <summary>
        /// Required fails on a null, empty or whitespace-only string by default.
        /// </summary>
        [Required] public string smsn { get; set; }

        [Required]
        public int s { get; set; }
        [Required] public int c { get; set; }
        /// <summary>
        /// These required ints and decimals are non-nullable, so Required always passes; an absent
        /// value reads as zero.
        /// </summary>
        [Required] public decimal v { get; set; }
        [Required] public decimal r { get; set; }
        public int? md { get; set; }
        public int? minrd { get; set; }
        public int? mrd { get; set; }
        public bool? mrdf { get; set; }
        public int? st { get; set; }
        public int? et { get; set; }
        public bool? io { get; set; }
        [Required] public int t { get; set; }
        public decimal? mlpg { get; set; }
        [Required] public IEnumerable<int> ad { get; set; }
        [Required] public IEnumerable<int> at { get; set; }
        [Required] public IEnumerable<float> am { get; set; }
    }
}
