/*
 * Pump head models with explicit values 0 to 14, where None = 0 means no head is defined and is the
 * default.
 */
namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Enum defining the model of the HE Anderson Pump Head based on
    /// datasheet names.
    /// </summary>
    public enum HeAndersonPumpHead
    {
        /// <summary>
        /// No Pump Head is defined.
        /// </summary>
        None = 0,

        /// <summary>
        /// 13HE93 in the catalog.
        /// </summary>
        A3 = 1,

        /// <summary>
        /// 13HE78 in the catalog.
        /// </summary>
        A10 = 2,

        /// <summary>
        /// 25HE78 in the catalog.
        /// </summary>
        A20 = 3,

        /// <summary>
        /// 13HE93 in the catalog.
        /// </summary>
        P1 = 4,

        /// <summary>
        /// 13HE93 in the catalog.
        /// </summary>
        P2 = 5,

        /// <summary>
        /// H4 = 6 and H8 = 7 close the sequence; the trailing comma lets a new member go after H8
        /// without editing that line.
        /// </summary>
        H4 = 6,

        H8 = 7,

        /// <summary>
        /// The 5100 to 5700 pump heads, numbered from 8.
        /// </summary>
        Head5100 = 8,
        Head5200 = 9,
        Head5300 = 10,
        Head5400 = 11,
        Head5500 = 12,
        Head5600 = 13,
        Head5700 = 14
    }
}
