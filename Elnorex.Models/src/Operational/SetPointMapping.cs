/*
 * Setpoint mapping codes grouped by hundreds, with the 100s for alert limits and the 200s for
 * environment day and night targets; None = 0 means unmapped.
 */
namespace Elnorex.Models.Operational
{
    public enum SetPointMapping
    {
        None = 0,
        AlertTempHigh = 100,
        AlertTempLow = 101,
        AlertHumidityHigh = 102,
        AlertHumibityLow = 103,

        EnvironmentDayTemp = 200,
        EnvironmentNightTemp = 201,
        EnvironmentDayHumidity = 202,
        EnvironmentNightHumidity = 203,
        EnvironmentDayCO2 = 204,
        EnvironmentNightCO2 = 205
    }
}
