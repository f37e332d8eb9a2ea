namespace Elnorex.Models.Operational
{
    /// <summary>
    /// An enum representing the list of supported Vendors.
    /// </summary>
    public enum Vendor
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Dortadex or Stevens Water Monitoring Systems, Inc.
        /// </summary>
        Dortadex = 1,

        /// <summary>
        /// Metz
        /// </summary>
        Metz = 2,

        /// <summary>
        /// E+E Elektronik
        /// </summary>
        EPlusE = 3,

        /// <summary>
        /// Senva
        /// </summary>
        Senva = 4,

        /// <summary>
        /// Norrorex
        /// </summary>
        Norrorex = 5,

        /// <summary>
        /// TrolMaster
        /// </summary>
        TrolMaster = 6,

        /// <summary>
        /// Pulse Systems
        /// </summary>
        Pulse = 7,

        /// <summary>
        /// Aranet
        /// </summary>
        Aranet = 8
    }
}
