/*
 * Names and serial numbers of controllers reached over Bluetooth (BluFi). A controller answers the
 * serial-number request with its serial number as ASCII text; it is listed under the same kind of
 * name as its Wi-Fi setup network ("Dortadex-" and the serial number).
 */
using System.Text;

namespace Elnorex.Mobile.Helpers
{
    public static class BlufiHelper
    {
        public const string DisplayNamePrefix = "Dortadex-";

        public static string GetDisplayName(this string serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
                return null;

            return DisplayNamePrefix + serialNumber.Trim();
        }

        /// <summary>
        /// Null when the controller sent nothing; padding (NUL bytes, blanks) around the text is
        /// dropped.
        /// </summary>
        public static string GetSerialNumberFromBytes(this byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;

            var serialNumber = Encoding.ASCII.GetString(data).Trim('\0', ' ', '\r', '\n', '\t');

            return serialNumber.Length == 0 ? null : serialNumber;
        }
    }
}
