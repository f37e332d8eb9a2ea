/*
 * Numbering is implicit, so Generative is 0 and is the default value.
 */
namespace Elnorex.Models.Operational
{
	public enum CropSteeringMethod
	{
		Generative,
		Vegetative,
	}
}
