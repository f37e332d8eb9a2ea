/*
 * Translates between 0/1 sensor values and display names, using LOW/FULL for float switches and
 * OFF/ON otherwise. It also turns a chosen name into a rule threshold and back again. GetThreshold
 * and the three-argument GetName are inverses: LOW or OFF becomes Below 1, any other name becomes
 * Above 0, and Above 0 maps back to FULL or ON.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    public static class BinaryReadingConverter
    {
        /// <summary>
        /// In each array, an element's index is the value it names: element 0 names 0 and element 1
        /// names 1.
        /// </summary>
        public static string[] FloatLevels = { "LOW", "FULL" };
        public static string[] OnOffValues = { "OFF", "ON" };

        public static string LowName = FloatLevels[0];
        public static string FullName = FloatLevels[1];

        public static string OffName = OnOffValues[0];
        public static string OnName = OnOffValues[1];

        public static string GetName(decimal value, UnitOfMeasure unitOfMeasure)
        {
            // Any non-zero value counts as the second name, so 0.5 gives FULL for Binary and ON
            // for other units.
            if (unitOfMeasure == UnitOfMeasure.Binary)
                return value != 0 ? FullName : LowName;

            return value != 0 ? OnName : OffName;
        }

        public static string GetName(string comparisonName, decimal value, ParticleSensor particleSensor)
        {
            // Only Above with value 0 yields FULL or ON; every other pair, including unknown
            // comparison names, yields LOW or OFF.
            if (particleSensor == ParticleSensor.FloatSwitchActiveStateHigh)
                return comparisonName == "Above" && value == 0 ? FullName : LowName;

            return comparisonName == "Above" && value == 0 ? OnName : OffName;
        }

        public static void GetThreshold(string name, out string comparisonName, out decimal value)
        {
            // Any other name, including unknown text, falls into the Above 0 branch.
            if (name == LowName || name == OffName)
            {
                comparisonName = "Below";
                value = 1m;
            }

            else
            {
                comparisonName = "Above";
                value = 0m;
            }
        }

        public static decimal GetValue(string name)
        {
            return name == LowName || name == OffName ? 0m : 1m;
        }

        public static string[] GetValues(ParticleSensor particleSensor)
        {
            return particleSensor == ParticleSensor.FloatSwitchActiveStateHigh ? FloatLevels : OnOffValues;
        }
    }
}
