/*
 * Numbering is implicit, so AbsoluteVWC is 0 and is the default value.
 */
namespace Elnorex.Models.Operational
{
	public enum CropSteeringUnitOfMeasure
	{
		AbsoluteVWC,
		RelativeVWC
	}
}
