/*
 * Looks up a SolutionType by its enum name and tells whether a value is one of the two pH
 * adjusters.
 */
using System;

namespace Elnorex.Models.Operational
{
    public static class SolutionTypeExtensions
    {
        public static SolutionType GetFromDescription(string description)
        {
            var enumValues = System.Enum.GetValues(typeof(SolutionType));

            foreach (SolutionType value in enumValues)
            {
                // Matching compares the exact member name and is case-sensitive; unknown or null
                // text returns None.
                if (value.ToString() == description)
                {
                    return value;
                }
            }

            return SolutionType.None;
        }

        public static bool IsPh(this SolutionType solutionType)
        {
            return solutionType == SolutionType.PhUp || solutionType == SolutionType.PhDown;
        }
    }
}
