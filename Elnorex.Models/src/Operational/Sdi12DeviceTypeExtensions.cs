/*
 * Extension methods translating an Sdi12DeviceType into a model name, a display description, a
 * ProductType and a ProductSubtype. Each is a switch with a default arm, so Unknown or any value
 * without its own case gives an empty string or the None member instead of throwing. Adding a new
 * device type means adding a case to each of the four methods, or it silently falls to the
 * default.
 */
namespace Elnorex.Models.Operational
{
    public static class Sdi12DeviceTypeExtensions
    {
        /// <summary>
        /// The with-CO2 and without-CO2 values share one model name; only Description and
        /// ToProductSubType tell them apart.
        /// </summary>
        public static string ModelName(this Sdi12DeviceType sdi12DeviceType)
        {
            switch (sdi12DeviceType)
            {
                case Sdi12DeviceType.ESM003WithCo2:
                    return "ESM003";
                case Sdi12DeviceType.ESM003WithoutCo2:
                    return "ESM003";
                default:
                    return "";
            }
        }

        public static string Description(this Sdi12DeviceType sdi12DeviceType)
        {
            switch (sdi12DeviceType)
            {
                // This explicit Unknown arm returns the same empty string as the default arm.
                case Sdi12DeviceType.Unknown:
                    return "";
                case Sdi12DeviceType.ESM003WithCo2:
                    return "ESM3 with CO2";
                case Sdi12DeviceType.ESM003WithoutCo2:
                    return "ESM3 without CO2";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Both CO2 variants map to the same ProductType, so the variant cannot be recovered from
        /// ProductType alone. ToProductSubType keeps that distinction.
        /// </summary>
        public static ProductType ToProductType(this Sdi12DeviceType sdi12DeviceType)
        {
            switch (sdi12DeviceType)
            {
                case Sdi12DeviceType.ESM003WithCo2:
                    return ProductType.EnvironmentModule002;
                case Sdi12DeviceType.ESM003WithoutCo2:
                    return ProductType.EnvironmentModule002;
                default:
                    return ProductType.None;
            }
        }

        public static ProductSubtype ToProductSubType(this Sdi12DeviceType sdi12DeviceType)
        {
            switch (sdi12DeviceType)
            {
                case Sdi12DeviceType.Unknown:
                    return ProductSubtype.None;
                case Sdi12DeviceType.ESM003WithCo2:
                    return ProductSubtype.Esm3WithCo2;
                case Sdi12DeviceType.ESM003WithoutCo2:
                    return ProductSubtype.Esm3WithoutCo2;
                default:
                    return ProductSubtype.None;
            }
        }
    }
}
