/*
 * Flattens one DeviceType enum value into a serializable record of its number, name, description
 * and category flags.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  public class DeviceTypeDetails
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsAnalogLighting { get; set; }
    public bool IsCo2 { get; set; }
    public bool IsLight { get; set; }
    public bool IsIrrigation { get; set; }
    public bool IsMotor { get; set; }
    public bool AllowsRuleDosingRecipe { get; set; }

    /// <summary>
    /// Leaves Id at 0, the strings null and every flag false.
    /// </summary>
    public DeviceTypeDetails()
    {
    }

    public DeviceTypeDetails(DeviceType deviceType)
    {
      // The cast gives the enum's underlying number; ToString gives the member name, or the number
      // as text if the value is not a defined member.
      Id = (int)deviceType;
      Name = deviceType.ToString();
      Description = deviceType.ToDescription();
      IsAnalogLighting = deviceType.IsAnalogLighting();
      IsCo2 = deviceType.IsCo2();
      IsIrrigation = deviceType.IsIrrigation();
      IsLight = deviceType.IsLight();
      IsMotor = deviceType.IsMotor();
      AllowsRuleDosingRecipe = deviceType.AllowsRuleDosingRecipe();
    }
  }
}
