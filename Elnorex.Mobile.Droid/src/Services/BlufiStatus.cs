/*
 * Adapts a Blufi status response to IBlufiStatus and exposes its station Wi-Fi fields as strings.
 * A null response reads as not connected, and each string comes back as null.
 */
using Elnorex.Mobile.Services;

namespace Elnorex.Mobile.Droid.Services
{
    public class BlufiStatus : IBlufiStatus
    {
        private Blufi.BlufiStatusResponse statusResponse;

        public BlufiStatus(Blufi.BlufiStatusResponse statusResponse)
        {
            this.statusResponse = statusResponse;
        }

        public bool IsWifiConnected => statusResponse?.IsStaConnectWifi ?? false;
        public string BSSID => statusResponse?.StaBSSID?.ToString();
        public string SSID => statusResponse?.StaSSID?.ToString();
        public string Password => statusResponse?.StaPassword?.ToString();
    }
}
