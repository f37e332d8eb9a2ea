/*
 * Result of the /public-key request, which GetPublicKey returns unchanged to callers.
 */
namespace Elnorex.Services.SoftAp.Models
{
   public class PublicKeyResponse
   {
      public string b { get; set; }
      public int r { get; set; }
   }
}
