namespace Elnorex.Models.Operational
{
    public enum ProductSubtype : byte
    {
        Unspecified = 0,
        Esm3 = 1,
        Esm3B = 2,
        GrowlinkCore = 3,
        GrowlinkExpansion = 4,
        GrowlinkCore2 = 5,
        GrowlinkExpansion2 = 6,
        CanopyLink = 7,
        QuadLink = 8,
        BatchTankLink = 9,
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
