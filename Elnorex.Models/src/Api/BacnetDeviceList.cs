/*
 * Holds a BACnet device's id, address and last response time as text.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class BacnetDeviceList
    {
        public UInt32 DeviceId { get; set; }
        public String Address { get; set; }
        public String LastResponseTimestamp { get; set; }
    }
}
