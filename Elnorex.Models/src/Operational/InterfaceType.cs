/*
 * Control widget kind where Default = 0, not None = 1, is what an unset field holds.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
namespace Elnorex.Models.Operational
{
    public enum InterfaceType
    {
        Default = 0,
        Unknown = Default,
        None = 1,
        OnOff = 2,
        PercentageSlider = 3,
        FourToTwentyMilliampSlider = 4,
        ZeroToTenVoltSlider = 5,
        DropDown = 6,
        TextBox = 7,

        /// <summary>
        /// Interfaces with no counterpart above, numbered from 8.
        /// </summary>
        Analog = 8,
        Ethernet = 9,
        IrrigationController = 10,
        Motor = 11,
    }
}
