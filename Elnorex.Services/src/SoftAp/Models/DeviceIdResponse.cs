/*
 * Result of the /device-id POST, which GetDeviceId returns unchanged to callers.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class DeviceIdResponse
   {
      public string id { get; set; }
      public string c { get; set; }
   }
}
