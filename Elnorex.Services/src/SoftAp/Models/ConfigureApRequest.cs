/*
 * Body that PostConfigureAp sends to /configure-ap, carrying ssid, pwd, sec, idx and ch.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class ConfigureApRequest
   {
      public int idx { get; set; }
      public string ssid { get; set; }
      public string pwd { get; set; }
      public Security sec { get; set; }
      public int ch { get; set; }
   }
}
