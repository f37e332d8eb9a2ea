/*
 * Static catalogue of product identifiers and lookups over them. A list of manufacturer/model
 * pairs defines which SDI-12 devices are accepted, and string constants name IO modules and other
 * products by their vendor product name. The mapping methods switch on those constants to give a
 * module display name, a per-channel display name, a channel object type string or a description,
 * each with a fallback for unknown input. The boolean methods test membership in small fixed
 * groups. Every comparison is exact, case-sensitive string equality, and each constant with an F
 * in its name is handled exactly like its partner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public static class VendorProducts
    {
        /// <summary>
        /// Item1 is the manufacturer and Item2 the model, the order in which IsSupportedSdi12Device
        /// compares them.
        /// </summary>
        public static readonly Tuple<string, string> Sdi12AcclimaTdr310 = Tuple.Create("ACCLIMA", "TR310W");
        public static readonly Tuple<string, string> Sdi12AcclimaTdr305 = Tuple.Create("ACCLIMA", "TR305W");
        public static readonly Tuple<string, string> Sdi12MeterTeros12 = Tuple.Create("METER", "TER12");
        public static readonly Tuple<string, string> Sdi12GrowlinkTerralink = Tuple.Create("GROWLINK", "GL01");
        public static readonly Tuple<string, string> Sdi12GrowlinkTerralinkPlus = Tuple.Create("GROWLINK", "GL02");
        public static readonly Tuple<string, string> Sdi12GrowlinkEsm3 = Tuple.Create("GROWLINK", "ESM003");
        /// <summary>
        /// readonly fixes only the field; the List itself is mutable, so entries added or removed
        /// at run time change what IsSupportedSdi12Device accepts.
        /// </summary>
        public static readonly List<Tuple<string,string>> SupportedSdi12Devices = new List<Tuple<string, string>>
        {
            Sdi12AcclimaTdr310,
            Sdi12AcclimaTdr305,
            Sdi12MeterTeros12,
            Sdi12GrowlinkTerralink,
            Sdi12GrowlinkTerralinkPlus,
            Sdi12GrowlinkEsm3
        };

        /// <summary>
        /// Linear scan with ordinal, case-sensitive matching on both parts. A null argument matches
        /// nothing and returns false, and a model that differs only in letter case is rejected.
        /// </summary>
        public static bool IsSupportedSdi12Device(string manufacturer, string model)
        {
            return SupportedSdi12Devices.Any(d => d.Item1 == manufacturer && d.Item2 == model);
        }

        /// <summary>
        /// Metz Connect BMT BACnet IO Modules where identified to the customer and cloud by VendorProduct Name
        /// </summary>
        public const string BmtFourChannelDigitalInOut = "BMT-DIO4/2";
        public const string BmtFFourChannelDigitalInOut = "BMT-F-DIO4/2";

        public const string BmtFourChannelSwitch = "BMT-SI4";
        public const string BmtFFourChannelSwitch = "BMT-F-SI4";

        public const string BmtFourChannelDigitalIn = "BMT-DI4";
        public const string BmtFFourChannelDigitalIn = "BMT-F-DI4";

        public const string BmtFourChannelTriacOut = "BMT-TO4";
        public const string BmtFFourChannelTriacOut = "BMT-F-TO4";

        public const string BmtFourChannelDigitalOut = "BMT-DO4";
        public const string BmtFFourChannelDigitalOut = "BMT-F-DO4";

        public const string BmtFourChannelCIn = "BMT-CI4";
        public const string BmtFFourChannelCIn = "BMT-F-CI4";

        public const string BmtTwoChannelAnalogOut = "BMT-AOP2";
        public const string BmtFTwoChannelAnalogOut = "BMT-F-AOP2";

        public const string BmtFourChannelAnalogOut = "BMT-AOP4";
        public const string BmtFFourChannelAnalogOut = "BMT-F-AOP4";

        public const string BmtFourChannelAnalogOutd = "BMT-AO4";
        public const string BmtFFourChannelAnalogOutd = "BMT-F-AO4";

        /// <summary>
        /// These two constants form the environment-module group: MapCommonName, MapChildBacnetName
        /// and IsEsm2 treat them alike, while MapChildCommonName has no case for them and returns
        /// its default.
        /// </summary>
        public const string Ee8720SixChannelAnalogIn = "EE872O";
        public const string SenvaTotalSenseAq2 = "AQ2";

        public const string NorrorexHXT = "HXT";
        public const string NorrorexSXC = "SXC";
        public const string NorrorexSXE = "SXE";
        public const string NorrorexSXF = "SXF";
        public const string NorrorexSXIR = "SXIR";
        public const string NorrorexSXCR = "SXCR";
        public const string NorrorexSXW = "SXW";
        public const string NorrorexSXG = "SXG";
        public const string NorrorexSXP = "SXP";
        public const string NorrorexSXR = "SXR";
        public const string NorrorexSXH = "SXH";
        public const string NorrorexSXHF = "SXHF";
        public const string NorrorexPHX = "PHX";
        public const string NorrorexPHXR = "PHXR";
        public const string NorrorexSXQ = "SXQ";
        public const string NorrorexLXD = "LXD";

        public const string TrolmasterMBSTH = "MBS-TH";
        public const string TrolmasterMBSPAR = "MBS-PAR";
        public const string TrolmasterMBSPRO = "MBS-PRO";
        public const string TrolmasterMBSK30 = "MBS-K30";
        public const string TrolmasterMBSS8 = "MBS-S8";
        public const string TrolmasterMBSSD = "MBS-SD";

        public const string TrolmasterWCS1 = "WCS-1";
        public const string TrolmasterWCS2 = "WCS-2";

        public const string TrolmasterAMP3 = "AMP-3";

        public const string TrolmasterLightingSpectrum = "Spectrum";
        public const string TrolmasterLightingLine1 = "Line 1";
        public const string TrolmasterLightingLine2 = "Line 2";

        public const string TrolmasterLRC1 = "LRC-1";

        /// <summary>
        /// ToDescription has a case for every constant in this group except the last, which gets
        /// its fallback.
        /// </summary>
        public const string GrowlinkDXR6G = "DXR6G";
        public const string GrowlinkHXG = "HXG";
        public const string GrowlinkLXDG = "LXDG";
        public const string GrowlinkDXV4G = "DXV4G";
        public const string GrowlinkRX4G = "RX4G";
        public const string GrowlinkSXHL = "SXHL";
        public const string GrowlinkDXW8 = "DXW8";
        public const string GrowlinkESM3 = "ESM3";

        /// <summary>
        /// True only for the two CI4 constants; any other name, including null, gives false.
        /// </summary>
        public static bool IsMetzAnalogInput(string vendorProductName)
        {
            if (vendorProductName == BmtFourChannelCIn ||
                vendorProductName == BmtFFourChannelCIn)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for the six analog-output constants. It gives false for the triac-output pair,
        /// which MapChildBacnetName also maps to "analog-output".
        /// </summary>
        public static bool IsMetzAnalogOutput(string vendorProductName)
        {
            if (vendorProductName == BmtTwoChannelAnalogOut ||
                vendorProductName == BmtFTwoChannelAnalogOut ||
                vendorProductName == BmtFourChannelAnalogOut ||
                vendorProductName == BmtFFourChannelAnalogOut ||
                vendorProductName == BmtFourChannelAnalogOutd ||
                vendorProductName == BmtFFourChannelAnalogOutd)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Module-level display name. A null or unlisted name, including the SDI-12 models and the
        /// remaining product constants, returns "Unidentified IO Module".
        /// </summary>
        public static string MapCommonName(string vendorProductName)
        {
            switch (vendorProductName)
            {
                case BmtFourChannelDigitalIn:
                case BmtFFourChannelDigitalIn:
                    return "Digital Input Module";
                case BmtFourChannelTriacOut:
                case BmtFFourChannelTriacOut:
                    return "Triac Output Module";
                case BmtFourChannelCIn:
                case BmtFFourChannelCIn:
                    return "Analog Input Module";
                case BmtTwoChannelAnalogOut:
                case BmtFTwoChannelAnalogOut:
                case BmtFourChannelAnalogOut:
                case BmtFFourChannelAnalogOut:
                case BmtFourChannelAnalogOutd:
                case BmtFFourChannelAnalogOutd:
                    return "Analog Output Module";
                // The switch-input pair is labelled as a pulse counter here but as an accumulator
                // by both child mappings.
                case BmtFourChannelSwitch:
                case BmtFFourChannelSwitch:
                    return "Pulse Counter Module";
                case BmtFourChannelDigitalOut:
                case BmtFFourChannelDigitalOut:
                    return "Digital Output Module";
                case BmtFourChannelDigitalInOut:
                case BmtFFourChannelDigitalInOut:
                    return "Digital In & Out Module";
                case Ee8720SixChannelAnalogIn:
                case SenvaTotalSenseAq2:
                    return "Environment Module";
                default:
                    return "Unidentified IO Module";
            }
        }

        /// <summary>
        /// Per-channel display name. The digital in/out pair returns an empty string. Any other
        /// unlisted name, including null and the environment pair, returns "Digital Output", so
        /// this result alone cannot tell an unknown module from a digital-output one.
        /// </summary>
        public static string MapChildCommonName(string vendorProductName)
        {
            switch (vendorProductName)
            {
                case BmtFourChannelDigitalIn:
                case BmtFFourChannelDigitalIn:
                    return "Digital Input";
                case BmtFourChannelTriacOut:
                case BmtFFourChannelTriacOut:
                    return "Triac Output";
                case BmtFourChannelCIn:
                case BmtFFourChannelCIn:
                    return "Analog Input";
                case BmtTwoChannelAnalogOut:
                case BmtFTwoChannelAnalogOut:
                case BmtFourChannelAnalogOut:
                case BmtFFourChannelAnalogOut:
                case BmtFourChannelAnalogOutd:
                case BmtFFourChannelAnalogOutd:
                    return "Analog Output";
                case BmtFourChannelSwitch:
                case BmtFFourChannelSwitch:
                    return "Accumulator";
                case BmtFourChannelDigitalOut:
                case BmtFFourChannelDigitalOut:
                    return "Digital Output";
                case BmtFourChannelDigitalInOut:
                case BmtFFourChannelDigitalInOut:
                    return "";
                default:
                    return "Digital Output";
            }
        }

        /// <summary>
        /// Per-channel object type string, in lowercase hyphenated form for the module pairs. The
        /// triac pair maps to "analog-output", the digital in/out pair to an empty string and the
        /// environment pair to "Temperature". Anything else gets "Digital Output", the same text as
        /// MapChildCommonName's fallback rather than the hyphenated form.
        /// </summary>
        public static string MapChildBacnetName(string vendorProductName)
        {
            switch (vendorProductName)
            {
                case BmtFourChannelDigitalIn:
                case BmtFFourChannelDigitalIn:
                    return "binary-input";
                case BmtFourChannelTriacOut:
                case BmtFFourChannelTriacOut:
                    return "analog-output";
                case BmtFourChannelCIn:
                case BmtFFourChannelCIn:
                    return "analog-input";
                case BmtTwoChannelAnalogOut:
                case BmtFTwoChannelAnalogOut:
                case BmtFourChannelAnalogOut:
                case BmtFFourChannelAnalogOut:
                case BmtFourChannelAnalogOutd:
                case BmtFFourChannelAnalogOutd:
                    return "analog-output";
                case BmtFourChannelSwitch:
                case BmtFFourChannelSwitch:
                    return "accumulator";
                case BmtFourChannelDigitalOut:
                case BmtFFourChannelDigitalOut:
                    return "binary-output";
                case BmtFourChannelDigitalInOut:
                case BmtFFourChannelDigitalInOut:
                    return "";
                case Ee8720SixChannelAnalogIn:
                case SenvaTotalSenseAq2:
                    return "Temperature";
                default:
                    return "Digital Output";
            }
        }

        /// <summary>
        /// Same two-constant test as the environment cases in MapCommonName; every other name,
        /// including null, gives false.
        /// </summary>
        public static bool IsEsm2(string vendorProductName)
        {
            if (vendorProductName == Ee8720SixChannelAnalogIn || vendorProductName == SenvaTotalSenseAq2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Description lookup for the final constant group; unlisted names and null return
        /// "unknownLINK".
        /// </summary>
        public static string ToDescription(string vendorProductName)
        {
            switch (vendorProductName)
            {
                case GrowlinkDXV4G:
                    return "analog lightLINK";
                case GrowlinkDXR6G:
                    return "relayLINK";
                case GrowlinkHXG:
                    return "canopyLINK";
                case GrowlinkLXDG:
                    return "digital lightLINK";
                case GrowlinkRX4G:
                    return "quadLINK";
                case GrowlinkSXHL:
                    return "batch tankLINK";
                case GrowlinkDXW8:
                    return "valveLINK";
                default:
                    return "unknownLINK";
            }
        }
    }
}
