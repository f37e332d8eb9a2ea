/*
 * Holds the summary view of a controller: id, name, product type and subtype, the IsNorrorex and
 * IsTrolmaster flags, a slim module list and the device id. Container extends it.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ContainerSlimResponse
    {
        [Required]
        public Guid? Guid { get; set; }
        public String Name { get; set; }
        public ProductType? ProductType { get; set; }
        public ProductSubtype? ProductSubtype { get; set; }
        public bool IsNorrorex { get; set; }
        public bool IsTrolmaster { get; set; }
      
        [Required]
        public IEnumerable<ModuleSlimResponse> Modules { get; set; }

        public String DeviceId { get; set; }
    }
}
