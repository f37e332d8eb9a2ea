/*
 * Body that PostConnectAp sends to the /connect-ap endpoint, holding only idx.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class ConnectApRequest
   {
      public int idx { get; set; }
   }
}
