/*
 * Byte subtype refining a product, numbered 0 to 10 with None = 0; its numbers are independent of
 * ProductType, e.g. 8 is QuadLink here but NutrientController there.
 */
namespace Elnorex.Models.Operational
{
    public enum ProductSubtype : byte
    {
        Unspecified = 0,
        /// <summary>
        /// None is another name of Unspecified; each product name (Esm3WithCo2 to
        /// NutrientDeliveryKit) stands beside the subtype with the same stored code, 1 to 6.
        /// </summary>
        None = 0,
        Esm3 = 1,
        /// <summary>
        /// Esm3WithCo2 = 1 and Esm3WithoutCo2 = 2 have the same values as the ESM003 entries of
        /// Sdi12DeviceType.
        /// </summary>
        Esm3WithCo2 = 1,
        Esm3B = 2,
        Esm3WithoutCo2 = 2,
        GrowlinkCore = 3,
        /// <summary>
        /// SW-G2R-C-US
        /// </summary>
        ConnectController = 3,
        GrowlinkExpansion = 4,
        /// <summary>
        /// SW-G2R-C-LT-US
        /// </summary>
        CoreLiteController = 4,
        GrowlinkCore2 = 5,
        // SW-A4RN-C-LT-NA
        RevPiController = 5,
        GrowlinkExpansion2 = 6,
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

    public static class ProductSubtypeExtensions
    {
        public static bool IsEsm3(this ProductSubtype? productSubtype)
        {
            return productSubtype.HasValue && productSubtype.Value.IsEsm3();
        }

        public static bool IsEsm3(this ProductSubtype productSubtype)
        {
            return productSubtype == ProductSubtype.Esm3 
                || productSubtype == ProductSubtype.Esm3B;
        }

        public static bool IsGrowlinkCore(this ProductSubtype productSubtype)
        {
            return productSubtype == ProductSubtype.GrowlinkCore
                || productSubtype == ProductSubtype.GrowlinkExpansion
                || productSubtype == ProductSubtype.GrowlinkCore2
                || productSubtype == ProductSubtype.GrowlinkExpansion2;
        }

        public static bool IsStandaloneLink(this ProductSubtype productSubtype)
        {
            return productSubtype == ProductSubtype.CanopyLink
                || productSubtype == ProductSubtype.QuadLink
                || productSubtype == ProductSubtype.BatchTankLink
                || productSubtype == ProductSubtype.ValveLink;
        }

        public static bool IsValidForProductType(this ProductSubtype productSubtype, ProductType productType)
        {
            if (productSubtype == ProductSubtype.Unspecified)
            {
                return true;
            }

            switch (productType)
            {
                case ProductType.EnvironmentModule002:
                    return productSubtype.IsEsm3();

                case ProductType.GrowlinkCore:
                    return productSubtype.IsGrowlinkCore();

                case ProductType.LinkHub:
                    return productSubtype.IsStandaloneLink();

                default:
                    return false;
            }
        }

        public static string ToDescription(this ProductSubtype productSubtype)
        {
            switch (productSubtype)
            {
                case ProductSubtype.CanopyLink:
                    return VendorProducts.ToDescription("HXG");

                case ProductSubtype.QuadLink:
                    return VendorProducts.ToDescription("RX4G");

                case ProductSubtype.BatchTankLink:
                    return VendorProducts.ToDescription("SXHL");

                case ProductSubtype.ValveLink:
                    return VendorProducts.ToDescription("DXW8");

                default:
                    return productSubtype.ToString();
            }
        }
    }
}
