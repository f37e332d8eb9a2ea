using Elnorex.Models.Operational;

namespace Elnorex.Models.Vendors.Bacnet
{
    /// <summary>
    /// A device to add to a BACnet module: the BACnet object it writes (BacnetName and Instance) and how it is shown.
    /// </summary>
    public class AddBacnetDeviceModel
    {
        public int ModuleId { get; set; }

        public string Name { get; set; }

        public BacnetObjectType BacnetName { get; set; }

        public uint Instance { get; set; }

        public DeviceType DeviceType { get; set; }

        public InterfaceType InterfaceType { get; set; }

        public DataPointMetric DataPointMetric { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; set; }
    }
}
