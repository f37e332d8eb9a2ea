/*
 * A hardware unit's serial number, MAC address, hostname, Azure edge device id and credentials.
 */
namespace Elnorex.Models.Api
{
    public class InventoriesResponse
    {
        public string SerialNumber { get; set; }
        public string MacAddress { get; set; }
        public string Hostname { get; set; }
        public string AzureEdgeDeviceId { get; set; }
        public string Credentials { get; set; }
    }
}
