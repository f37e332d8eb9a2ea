/*
 * Input for registering a BACnet gateway. Its data annotations require Name, DeviceIds and
 * ProductType, and cap the three string fields at 100 characters each.
 */
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class RegisterBacnetGatewayModel
    {
        public int ControllerId { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        [Required]
        [StringLength(100)]
        public string DeviceIds { get; set; }

        [Required]
        public ProductType ProductType { get; set; }

        [StringLength(100)]
        public string VendorProductName { get; set; }
    }
}
