/*
 * Identifies one BACnet object by its object type and instance number.
 */
using System;
using Elnorex.Models.Operational;
using System.IO.BACnet;
namespace Elnorex.Models.Api
{
    public class BacnetObject
    {
        public BacnetObjectTypes Type { get; set; }
        public UInt32 Instance { get; set; }

    }
}
