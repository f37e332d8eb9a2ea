using System.Collections.Generic;
using Elnorex.Models.Api;

namespace Elnorex.Web.CustomerPortal.Models
{
    /// <summary>
    /// The objects of a BACnet device as its edge module lists them, or the error it gave.
    /// </summary>
    public class BacnetDeviceObjectModel
    {
        public IEnumerable<BacnetObject> ObjectList { get; set; }

        public string ErrorMessage { get; set; }
    }
}
