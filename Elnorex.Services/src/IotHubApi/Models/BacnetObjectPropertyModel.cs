using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Services.IotHubApi.Models
{
    /// <summary>
    /// The properties of one BACnet object as its edge module lists them, or the error it gave.
    /// </summary>
    public class BacnetObjectPropertyModel
    {
        public IEnumerable<ObjectPropertyDetails> propertyList { get; set; }

        public string ErrorMessage { get; set; }
    }
}
