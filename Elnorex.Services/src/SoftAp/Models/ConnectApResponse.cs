/*
 * Result type that SoftApWebServiceClient.PostConnectAp returns from the /connect-ap endpoint.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class ConnectApResponse
   {
      public int r { get; set; }
   }
}
