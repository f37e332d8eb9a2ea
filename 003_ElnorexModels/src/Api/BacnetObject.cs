using System;
using Elnorex.Models.Operational;
namespace Elnorex.Models.Api
{
    public class BacnetObject
    {
        public BacnetObjectTypes Type { get; set; }
        public UInt32 Instance { get; set; }

    }
}
