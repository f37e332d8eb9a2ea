/*
 * Byte-backed choice between no rollup (0) and rollup by sensor type (1).
 */
namespace Elnorex.Models.Api.v2
{
    public enum SensorRollup : byte
    {
        None = 0,
        SensorType = 1
    }
}
