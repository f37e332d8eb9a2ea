/*
 * ToDescription returns the enum member's name, or digits for undefined values.
 */
namespace Elnorex.Models.Operational
{
  public static class CropSteeringMethodExtensions
  {
    public static string ToDescription(this CropSteeringMethod cropSteeringMethod)
    {
      return cropSteeringMethod.ToString();
    }
  }
}
