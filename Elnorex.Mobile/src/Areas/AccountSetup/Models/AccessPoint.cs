/*
 * A Wi-Fi network entry that can be selected in a list. It counts as Blufi when a BlufiDevice is
 * attached and as plain Wi-Fi otherwise, so exactly one of the two flags is true.
 */
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;

namespace Elnorex.Mobile.Areas.AccountSetup.Models
{
	public class AccessPoint : SelectableView
    {
        public string Ssid { get; set; }
        public IBlufiDevice BlufiDevice { get; set; }
        public bool IsBlufi => BlufiDevice != null;
        public bool IsWiFi => BlufiDevice == null;
    }
}
