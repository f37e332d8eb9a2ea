/*
 * Device platform, numbered 1 to 3, with None = 0 as the default.
 */
namespace Elnorex.Models.Operational
{
    public enum IotPlatform : int
    {
        None = 0,
        IotEdge = 1,
        Esp32 = 2,
        Particle = 3,
    }
}
