/*
 * One scanned network entry, a sequence of which GetAvailableAccessPoints returns to callers.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class Scan
   {
      public string ssid { get; set; }
      public int rssi { get; set; }
      public Security sec { get; set; }
      public int ch { get; set; }
      public int mdr { get; set; }
   }
}
