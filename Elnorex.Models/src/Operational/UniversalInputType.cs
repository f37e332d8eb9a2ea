/*
 * Input kinds for a universal input, each given an explicit value from 0 to 7.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
namespace Elnorex.Models.Operational
{
    /// <summary>
    /// E type of input used to collect data on an 8-input Hydropod module.
    /// </summary>
    public enum UniversalInputType
    {
        /// <summary>
        /// An undefined analog signal.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// AnalogVoltage through Resistance take 1 to 4; NotInUse = 5 is kept apart from Undefined
        /// = 0.
        /// </summary>
        AnalogVoltage = 1,
        CurrentLoop = 2,
        AnalogCurrent = CurrentLoop,
        Digital = 3,
        StandardDigital = Digital,
        Resistance = 4,
        AnalogResistance = Resistance,
        /// <summary>
        /// Not in user; this analog input is not connected to anything.
        /// </summary>
        NotInUse = 5,
        Disabled = NotInUse,

        /// <summary>
        /// Inputs with no counterpart above, numbered from 6.
        /// </summary>
        DoorSwitch = 6,
        FlowmeterType = 7,
    }
}
