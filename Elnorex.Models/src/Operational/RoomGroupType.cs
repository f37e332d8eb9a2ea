namespace Elnorex.Models.Operational
{
    /// <summary>
    /// An enum representing the list of supported Room Group types.
    /// </summary>
    public enum RoomGroupType : byte
    {
        /// <summary>
        /// Room Type
        /// </summary>
        Room = 0,

        /// <summary>
        /// Irrigation Type
        /// </summary>
        Irrigation,

        /// <summary>
        /// Lights Type
        /// </summary>
        Lights,

        /// <summary>
        /// Environment Type
        /// </summary>
        Environment
    }
}
