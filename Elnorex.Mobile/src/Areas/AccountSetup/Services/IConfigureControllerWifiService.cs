/*
 * A contract for sending Wi-Fi credentials to a controller and for reading its device id, public
 * key and nearby networks. The enum names the three transports an implementation may use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public enum ConfigureControllerWifiServiceType
    {
        Http = 0,
        Tcp = 1,
        Blufi = 2
    }

    public interface IConfigureControllerWifiService
    {
        Task ConfigureAccessPoint(string ssid, string password);
        Task<string> GetDeviceId();
        Task<bool> GetPublicKey();
        string GetSecurityType(string ssid);
        Task<bool> IsConnected();
        Task<IEnumerable<string>> RefreshAccessPoints();
        /// <summary>
        /// Lets callers branch on whether this implementation talks over Blufi.
        /// </summary>
        bool IsBlufi { get; }
    }
}
