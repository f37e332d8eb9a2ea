/*
 * A contract for the phone's own Wi-Fi: checking it is on, listing SSIDs, joining a network and
 * leaving the controller's network.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public interface IConfigureWifiService
    {
        bool IsWifiEnabled { get; }
        Task ConnectToAccessPoint(string ssid);
        Task<IEnumerable<string>> GetSsids();
        void DisconnectFromController();
    }
}
