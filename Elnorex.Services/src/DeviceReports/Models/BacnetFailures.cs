/*
 * Carries one BACnet failure row as strings, including the failure type, a summed count and an
 * image link.
 */
namespace Elnorex.Services.DeviceReports.Models
{
    public class BacnetFailures
    {
        public string Customer { get; set; }
        public string Controller { get; set; }
        public string AzureDeviceId { get; set; }
        public string BacnetFailureType { get; set; }
        public string Sum { get; set; }
        public string ImageUri { get; set; }
    }
}
