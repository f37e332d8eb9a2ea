/*
 * Provides extensions on SetpointVariables. They treat a null or None value as having no setpoint,
 * sort values into day and night, and map each value to its default unit and data point metric.
 * The two mapping methods group values the same way, except that SpectrumLighting has a unit but
 * no metric.
 */
namespace Elnorex.Models.Operational
{
    public static class SetPointExtensions
    {
        /// <summary>
        /// Turns None into null, so callers get either a real setpoint or null, e.g. None gives
        /// null and DayTemp gives DayTemp.
        /// </summary>
        public static SetpointVariables? GetValue(this SetpointVariables? setpointVariables)
        {
            if (setpointVariables.HasSetpoint())
            {
                return setpointVariables;
            }

            return null;
        }

        public static bool HasSetpoint(this SetpointVariables? setpointVariables)
        {
            // A missing value and the explicit None value both count as having no setpoint.
            return setpointVariables.HasValue && setpointVariables != SetpointVariables.None;
        }

        public static bool IsDay(this SetpointVariables setpointVariables)
        {
            // Only the four Night values return false; every other value, including None and the
            // lighting values, counts as day.
            switch (setpointVariables)
            {
                case SetpointVariables.NightTemp:
                case SetpointVariables.NightHumidity:
                case SetpointVariables.NightVpd:
                case SetpointVariables.NightSchedule:
                    return false;
                default:
                    return true;
            }
        }

        public static UnitOfMeasure SetpointDefaultUOM(this SetpointVariables type)
        {
            switch (type)
            {
                case SetpointVariables.DayHumidity:
                case SetpointVariables.NightHumidity:
                    return UnitOfMeasure.Percentage;
                case SetpointVariables.DayTemp:
                case SetpointVariables.NightTemp:
                    return UnitOfMeasure.Celsius;
                case SetpointVariables.DayVpd:
                case SetpointVariables.NightVpd:
                    return UnitOfMeasure.kPa;
                case SetpointVariables.Lighting:
                case SetpointVariables.LightingIntensity:
                // SpectrumLighting gets a percentage unit here but has no case in
                // SetpointDefaultDataPointMetric, so its metric there is None.
                case SetpointVariables.SpectrumLighting:
                    return UnitOfMeasure.Percentage;
                case SetpointVariables.DayCO2:
                    return UnitOfMeasure.PartsPerMillion;
            }

            // Any value without a case, such as None or NightSchedule, falls through to
            // UnitOfMeasure.None.
            return UnitOfMeasure.None;
        }

        public static DataPointMetric SetpointDefaultDataPointMetric(this SetpointVariables type)
        {
            switch (type)
            {
                case SetpointVariables.DayHumidity:
                case SetpointVariables.NightHumidity:
                    return DataPointMetric.Humidity;
                case SetpointVariables.DayTemp:
                case SetpointVariables.NightTemp:
                    return DataPointMetric.Temperature;
                case SetpointVariables.DayVpd:
                case SetpointVariables.NightVpd:
                    return DataPointMetric.VaporPressureDeficit;
                case SetpointVariables.Lighting:
                case SetpointVariables.LightingIntensity:
                    return DataPointMetric.LightLevel;
                case SetpointVariables.DayCO2:
                    return DataPointMetric.CarbonDioxideLevel;
            }

            // Values without a case, including SpectrumLighting and NightSchedule, give
            // DataPointMetric.None.
            return DataPointMetric.None;
        }
    }
}
