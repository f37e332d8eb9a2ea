/*
 * Plain data row pairing a source sensor with a target sensor for copying rules: id, module,
 * vendor product name, sensor name and BACnet sensor id on each side, plus two name-match flags.
 */
namespace Elnorex.Models.StoredProcedureResults
{
    public class p_Sensor_Select_CopyRulesMapResult
    {
        public int FromSensorId { get; set; }
        public string FromModule { get; set; }
        public string FromVendorProductName { get; set; }
        public string FromSensor { get; set; }
        public string FromBacnetSensorId { get; set; }
        public int ToSensorId { get; set; }
        public string ToModule { get; set; }
        public string ToVendorProductName { get; set; }
        public string ToSensor { get; set; }
        public string ToBacnetSensorId { get; set; }
        /// <summary>
        /// Both match flags are held as int rather than bool.
        /// </summary>
        public int IsModuleNameMatch { get; set; }
        public int IsSensorNameMatch { get; set; }
    }
}
