/*
 * Threshold direction, numbered 0 and 1 to match fbComparisonType.
 */
namespace Elnorex.Models.Operational
{
	public enum ComparisonType : int
	{
		IsGreaterThan,
		IsLessThan,
	}
}
