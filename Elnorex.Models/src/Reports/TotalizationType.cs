/*
 * Kinds of quantity to totalize, numbered 1 to 4, with None = 0.
 */
namespace Elnorex.Models.Reports
{
    public enum TotalizationType
    {
        None = 0,
        Nutrient = 1,
        Water = 2,
        Energy = 3,
        Co2 = 4
    }
}
