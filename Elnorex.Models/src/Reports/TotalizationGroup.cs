/*
 * Totals grouping by consumption or cost; Consumption = 0 is the default.
 */
namespace Elnorex.Models.Reports
{
    public enum TotalizationGroup
    {
        Consumption = 0,
        Cost = 1
    }
}
