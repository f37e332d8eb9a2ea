/*
 * Registration request in which only Name is Required. The nullable Guid, enum and bool members
 * tell "not supplied" apart from a default value. VendorId and BacnetDeviceId are plain numbers,
 * so they arrive as 0 when omitted.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ProductRegistration
    {
        // Optional ContainerId, in case they're registering a Controller
        public Guid? ContainerId { get; set; }
            
        public Guid? ModuleGroupId { get; set; }

        [Required]
        public String Name { get; set; }

        public String SerialNumber { get; set; }

        public Operational.ProductType? ProductType { get; set; }

        public int VendorId { get; set; }

        public string VendorProductName { get; set; }

        public UInt32 BacnetDeviceId { get; set; }

        public Boolean? IsAggregate { get; set; }

        public Int32? ProductInventoryId { get; set; }

        public Guid? SourceModuleId { get; set; }

        public Guid? RoomId { get; set; }

        public String NewRoomName { get; set; }
    }
}
