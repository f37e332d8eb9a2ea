using Elnorex.Models.Operational;

namespace Elnorex.Models.Vendors.Bacnet
{
    /// <summary>
    /// A sensor to add to a BACnet module: the BACnet object it reads (BacnetName and Instance) and whether the
    /// gateway may subscribe to its changes of value.
    /// </summary>
    public class AddBacnetSensorModel
    {
        public int ModuleId { get; set; }

        public string Name { get; set; }

        public BacnetObjectType BacnetName { get; set; }

        public uint Instance { get; set; }

        public DataPointMetric DataPointMetric { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; set; }

        public bool SupportsCovSubscription { get; set; }
    }
}
