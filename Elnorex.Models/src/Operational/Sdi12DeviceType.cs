namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Lookup for SDI-12 devices that are supported by firmware
    /// </summary>
    public enum Sdi12DeviceType : int
    {
        /// <summary>
        /// Unknow, sensor configuration has not been complete, or a device is added but the system does not support or
        /// recognize it
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// ES-M003 US Climate sensor with CO2
        /// </summary>
        ESM003WithCo2 = 1,

        /// <summary>
        /// ES-M003 US Climate sensor without CO2
        /// </summary>
        ESM003WithoutCo2 = 2,
    }
}
