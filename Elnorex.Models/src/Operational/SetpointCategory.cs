/*
 * Setpoint categories 1 to 3, with None = 0 as the default.
 */
namespace Elnorex.Models.Operational
{
    public enum SetpointCategory : byte
    {
        None = 0,
        Irrigation = 1,
        Lights = 2,
        Environment = 3
    }
}
