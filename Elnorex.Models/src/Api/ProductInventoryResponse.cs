/*
 * Pairs a ProductResponse with the serial number and the network, device connection and host login
 * strings returned for an inventory item.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ProductInventoryResponse
    {
        public ProductResponse Product { get; set; }

        public string SerialNumber { get; set; }

        public String Ssid { get; set; }

        public String DeviceConnectionString { get; set; }

        public String Hostname { get; set; }

        public String Password { get; set; }
    }
}
