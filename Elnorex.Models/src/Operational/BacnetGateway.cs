namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The BACnet gateway of a module: its address and login, and the BACnet devices it polls
    /// (DeviceIds: a comma list like "bacnet_device_1, bacnet_device_2").
    /// </summary>
    public class BacnetGateway : Entity
    {
        public string IpAddress { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string DeviceIds { get; set; }
    }
}
