/*
 * Threshold direction, numbered 0 and 1 to match fbComparisonType.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
namespace Elnorex.Models.Operational
{
	public enum ComparisonType : int
	{
		IsGreaterThan,
		Above = IsGreaterThan,
		ActualIsAbove = IsGreaterThan,
		GreaterThan = IsGreaterThan,
		IsGreaterThanOrEqualTo = IsGreaterThan,
		IsLessThan,
		Below = IsLessThan,
	}
}
