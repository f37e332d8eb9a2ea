/*
 * Plain data row pairing a source device with a target device for copying rules: id, module,
 * vendor product name, device name and BACnet device id on each side, plus two name-match flags.
 */
namespace Elnorex.Models.StoredProcedureResults
{
    public class p_Device_Select_CopyRulesMapResult
    {
        public int FromDeviceId { get; set; }
        public string FromModule { get; set; }
        public string FromVendorProductName { get; set; }
        public string FromDevice { get; set; }
        public string FromBacnetDeviceId { get; set; }
        public int ToDeviceId { get; set; }
        public string ToModule { get; set; }
        public string ToVendorProductName { get; set; }
        public string ToDevice { get; set; }
        public string ToBacnetDeviceId { get; set; }
        /// <summary>
        /// Both match flags are held as int rather than bool.
        /// </summary>
        public int IsModuleNameMatch { get; set; }
        public int IsDeviceNameMatch { get; set; }
    }
}
