/*
 * Byte subtype refining a product, numbered 0 to 10 with None = 0; its numbers are independent of
 * ProductType, e.g. 8 is QuadLink here but NutrientController there.
 */
namespace Elnorex.Models.Operational
{
    public enum ProductSubtype : byte
    {
        None = 0,
        /// <summary>
        /// Esm3WithCo2 = 1 and Esm3WithoutCo2 = 2 have the same values as the ESM003 entries of
        /// Sdi12DeviceType.
        /// </summary>
        Esm3WithCo2 = 1,

        Esm3WithoutCo2 = 2,

        /// <summary>
        /// SW-G2R-C-US
        /// </summary>
        ConnectController = 3,

        /// <summary>
        /// SW-G2R-C-LT-US
        /// </summary>
        CoreLiteController = 4,

        // SW-A4RN-C-LT-NA
        RevPiController = 5,

        // SW-G2N-K-US
        NutrientDeliveryKit = 6,

        /// <summary>
        /// a 3-ch PowerLink
        /// </summary>
        CanopyLink = 7,

        /// <summary>
        /// a 4-ch PowerLink
        /// </summary>
        QuadLink = 8,

        /// <summary>
        /// EDA application for a 3-ch Nutrient Controller
        /// </summary>
        BatchTankLink = 9,

        /// <summary>
        /// EDA application for up to 8 AC/DC operated valves
        /// </summary>
        ValveLink = 10,
    }
}
