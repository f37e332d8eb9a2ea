/*
 * Signed state whose sign means off or on: magnitude 2 is forced, 1 is automatic and 0 is
 * unchanged.
 */
namespace Elnorex.Models.Particle
{
    public enum DeviceState : sbyte
    {
        ForcedOff = -2,
        AutoOff = -1,
        NoChange = 0,
        AutoOn = 1,
        ForcedOn = 2,

        /// <summary>
        /// Other names: Off is 0, so every state above it is on; Auto is AutoOn.
        /// </summary>
        Auto = AutoOn,
        Off = NoChange
    }
}
