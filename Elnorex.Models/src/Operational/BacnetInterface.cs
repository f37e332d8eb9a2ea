namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The BACnet interface through which a gateway reaches a device.
    /// </summary>
    public class BacnetInterface : Entity
    {
    }
}
