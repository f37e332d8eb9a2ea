namespace Elnorex.Mobile.Areas.Settings.Models
{
    /// <summary>
    /// Lowest controller firmware versions that carry a feature (see SubstrateConfigViewModel.FirmwareCheckFailed).
    /// </summary>
    internal static class FirmwareRequirement
    {
        /// <summary>
        /// The module configuration (fbModule's field order) took linked modules after manual tasks
        /// (firmware 204) and before grow media (substrate settings, firmware 249): 249 is the first
        /// version sure to know them.
        /// </summary>
        public const int LinkedModules = 249;
    }
}
