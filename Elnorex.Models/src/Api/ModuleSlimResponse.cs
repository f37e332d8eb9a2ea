/*
 * Minimal module view with id, name, product type, subtype and slim sensor and device lists.
 * ModuleResponse extends it and swaps in fuller list types.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ModuleSlimResponse
    {
        /// <summary>
        /// Guid is nullable, yet the Required attribute makes validation reject a null value.
        /// </summary>
        [Required]
        public Guid? Guid { get; set; }

        [Required, StringLength(100)]
        public string Name { get; set; }

        [Required]
        public ProductType ProductType { get; set; }

        [Required]
        public ProductSubtype ProductSubtype { get; set; }

        [Required]
        public IEnumerable<SensorSlimResponse> Sensors { get; set; }

        [Required]
        public IEnumerable<DeviceSlimResponse> Devices { get; set; }
    }
}
