/*
 * Result type that SoftApWebServiceClient.PostConfigureAp returns from the /configure-ap endpoint.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class ConfigureApResponse
   {
      public int r { get; set; }
   }
}
