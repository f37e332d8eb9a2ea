/*
 * Byte soil EC scaling choices with explicit values 0 to 7, and None = 0 as the default.
 */
namespace Elnorex.Models.Operational
{
    /// <summary>
    /// enum for the different scaling that can be applied to a soil EC measurement.
    /// </summary>
    public enum SoilECType : byte
    {
        None = 0,
        Raw = 1,
        Bulk = 2,
        BulkCorrected = 3,
        Pore = 4,
        Dortadex = 5,

        /// <summary>
        /// Numbered from 6. They are no other names of the members above: GetDictionary keys its
        /// entries by number.
        /// </summary>
        No = 6,
        Teros12 = 7
    }
}
