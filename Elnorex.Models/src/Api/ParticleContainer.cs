/*
 * Defines a model checked by DataAnnotations whose short-named members all carry [Required]. That
 * attribute rejects only null for non-string types, so on the int, decimal, bool and byte members
 * it can never fail, and an empty msn or mgsn sequence still passes; only msn, mgsn and oph can be
 * flagged.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ParticleContainer
    {
        [Required]
        public int ds { get; set; }

        [Required]
        public int de { get; set; }

        [Required]
        public decimal t { get; set; }

        [Required]
        public bool dst { get; set; }

        [Required]
        public bool euro_dst { get; set; }

        [Required]
        public decimal st { get; set; }

        [Required]
        public byte lb { get; set; }

        [Required]
        public int ld { get; set; }

        [Required]
        public IEnumerable<string> msn { get; set; }

        [Required]
        public IEnumerable<string> mgsn { get; set; }

        [Required]
        public bool drl { get; set; }

        [Required]
        public bool id { get; set; }

        [Required]
        public bool alo { get; set; }

        [Required]
        public decimal mlv { get; set; }

        [Required]
        public decimal ilv { get; set; }

        /// <summary>
        /// With the attribute's default settings, an empty or whitespace-only oph fails validation
        /// just as null does.
        /// </summary>
        [Required]
        public string oph { get; set; }
    }
}
