/*
 * Per-user choice of units for temperature, TDS, VPD and light level, held as a value type so each
 * copy is independent.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public struct UnitOfMeasurePreferences
    {
        public UnitOfMeasure TemperatureUnitOfMeasure { get; set; }
        public UnitOfMeasure TdsUnitOfMeasure { get; set; }
        public UnitOfMeasure VpdUnitOfMeasure { get; set; }
        public UnitOfMeasure LightLevelUnitOfMeasure { get; set; }

        /// <summary>
        /// Defaults() with no arguments gives Fahrenheit, EC, kPa and Lux, and each named argument
        /// replaces only its own unit. A plain new UnitOfMeasurePreferences() skips this and leaves
        /// every field at the enum's zero value.
        /// </summary>
        public static UnitOfMeasurePreferences Defaults(UnitOfMeasure temp = UnitOfMeasure.Fahrenheit, UnitOfMeasure tds = UnitOfMeasure.EC, UnitOfMeasure vpd = UnitOfMeasure.kPa, UnitOfMeasure light = UnitOfMeasure.Lux)
        {
            UnitOfMeasurePreferences result = new UnitOfMeasurePreferences()
            {
                TemperatureUnitOfMeasure = temp,
                TdsUnitOfMeasure = tds,
                VpdUnitOfMeasure = vpd,
                LightLevelUnitOfMeasure = light,
            };

            return result;
        }
    }
}
