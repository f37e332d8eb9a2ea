/*
 * Contracts for Blufi: a service that checks Bluetooth and permissions, scans for devices and
 * tracks a current device, and a device that connects, reads its status and serial, scans SSIDs
 * and writes Wi-Fi credentials.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public interface IBlufiDevice
    {
        /// <summary>
        /// Raised on changes to the device.
        /// </summary>
        event System.EventHandler Changed;

        bool IsConnected { get; }
        string Name { get; }
        /// <summary>
        /// Settable, unlike the device's other identity properties.
        /// </summary>
        string SerialNumber { get; set; }
        string Address { get; }
        Task<bool> Connect();
        Task<bool> Disconnect();
        Task<IBlufiStatus> GetStatus();
        Task<bool> ConfigureWifi(string ssid, string password);
        Task<string> GetDortadexSerialNumber();
        Task<IEnumerable<string>> ScanForSSIDs();
    }

    public interface IBlufiStatus
    {
        bool IsWifiConnected { get; }
        string BSSID { get; }
        string SSID { get; }
        /// <summary>
        /// The status includes the SSID, BSSID and password, along with the connection state.
        /// </summary>
        string Password { get; }
    }

    public interface IBlufiService
    {
        Task<bool> IsBluetoothAvailable();
        Task<bool> IsBluetoothEnabled();
        Task<bool> HasPermission();
        Task RequestPermission();
        /// <summary>
        /// Settable, so the selected device is stored on the service.
        /// </summary>
        IBlufiDevice CurrentDevice { get; set; }
        bool IsScanningDevices { get; }
        
        /// <summary>
        /// Returns an observable collection; IsScanningDevices and StopScanDevices let callers
        /// track and end a scan.
        /// </summary>
        Task<ObservableCollection<IBlufiDevice>> ScanDevices();
        Task<bool> StopScanDevices();
        Task<bool> CanScanSsids();
        Task<IEnumerable<string>> ScanForSSIDs();
    }
}
