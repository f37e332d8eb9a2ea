/*
 * Threshold direction, numbered 0 and 1 to match fbComparisonType.
 */
namespace Elnorex.Models.Operational
{
	public enum ComparisonType : int
	{
		IsGreaterThan,
		IsLessThan,

		/// <summary>
		/// Other names of the two comparisons, which keep the numbers of fbComparisonType.
		/// </summary>
		Above = IsGreaterThan,
		ActualIsAbove = IsGreaterThan,
		Below = IsLessThan,
		GreaterThan = IsGreaterThan,
		IsGreaterThanOrEqualTo = IsGreaterThan
	}
}
