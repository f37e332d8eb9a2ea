/*
 * Places an action threshold and a reset threshold half a deadband either side of value plus
 * offset.
 */
namespace Elnorex.Models.Operational
{
    using System;

    public static class ComparisonTypeExtensions
    {
        /// <summary>
        /// Item1 is the action level and Item2 the reset level. With value 20, offset 1 and
        /// deadband 2, IsLessThan acts at 20 and resets at 22; every other comparison acts at 22
        /// and resets at 20.
        /// </summary>
        public static Tuple<decimal, decimal> GetValueAndReset(this ComparisonType compare, decimal value, decimal deadband, decimal offset)
        {
            var half = deadband / 2;

            decimal valueToAction;
            decimal valueToReset;
            if (compare == ComparisonType.IsLessThan)
            {
                valueToAction = value + offset - half;
                valueToReset = value + offset + half;
            }
            else
            {
                valueToReset = value + offset - half;
                valueToAction = value + offset + half;
            }

            return new Tuple<decimal, decimal>(valueToAction, valueToReset);
        }
    }
}
