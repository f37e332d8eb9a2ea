/*
 * The lowest controller firmware version a settings feature needs; older firmware asks the user to
 * update first. Linking modules to a controller came with the controllers' ESP firmware, whose
 * versions start at 300 (as SubstrateConfigViewModel's minimum ESP firmware version).
 */
namespace Elnorex.Mobile.Areas.Settings.Models
{
    internal static class FirmwareRequirement
    {
        public const int LinkedModules = 300;
    }
}
