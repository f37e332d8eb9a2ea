/*
 * Routes every controller Wi-Fi setup call to one of three transport implementations, all built
 * once in the constructor and sharing the same Wi-Fi and BluFi services. The choice is made per
 * call from ServiceType, so switching transports takes effect on the next call. State cached by
 * one implementation, such as scan results or public keys, is not seen by the others.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public class ConfigureControllerWifiServiceWrapper : IConfigureControllerWifiService
    {
        private ConfigureControllerWifiServiceType _serviceType;
        private ConfigureControllerWifiServiceHttp _httpService;
        private ConfigureControllerWifiServiceTcp _tcpService;
        private Mobile.Services.IBlufiService _blufiService;
        private ConfigureControllerWifiServiceBlufi _blufiConfigureService;

        public ConfigureControllerWifiServiceType ServiceType
        {
            get
            {
                // A selected BluFi device overrides the stored type, so setting Http or Tcp has no
                // effect while a device is selected. The stored value applies again once the
                // device is cleared.
                if (_blufiService?.CurrentDevice != null)
                    return ConfigureControllerWifiServiceType.Blufi;
                return _serviceType;
            }
            set
            {
                if (_serviceType != value)
                {
                    _serviceType = value;
                }
            }
        }

        public bool IsBlufi => GetCurrentService().IsBlufi;

        public ConfigureControllerWifiServiceWrapper(IConfigureWifiService configureWifiService, Mobile.Services.IBlufiService blufiService)
        {
            // Defaults to TCP. This runs before _blufiService is assigned, so the getter falls
            // back to the stored value here.
            ServiceType = ConfigureControllerWifiServiceType.Tcp;
            _httpService = new ConfigureControllerWifiServiceHttp(configureWifiService);
            _tcpService = new ConfigureControllerWifiServiceTcp(configureWifiService);
            _blufiService = blufiService;
            _blufiConfigureService = new ConfigureControllerWifiServiceBlufi(_blufiService);
        }

        public Task ConfigureAccessPoint(string ssid, string password)
        {
            return GetCurrentService().ConfigureAccessPoint(ssid, password);
        }

        public Task<string> GetDeviceId()
        {
            return GetCurrentService().GetDeviceId();
        }

        public Task<bool> GetPublicKey()
        {
            return GetCurrentService().GetPublicKey();
        }

        public string GetSecurityType(string ssid)
        {
            return GetCurrentService().GetSecurityType(ssid);
        }

        public Task<bool> IsConnected()
        {
            return GetCurrentService().IsConnected();
        }

        public Task<IEnumerable<string>> RefreshAccessPoints()
        {
            return GetCurrentService().RefreshAccessPoints();
        }

        private IConfigureControllerWifiService GetCurrentService()
        {
            // Reads ServiceType rather than the field, so the BluFi override applies here too.
            switch (ServiceType)
            {
                case ConfigureControllerWifiServiceType.Http:
                    return _httpService;
                case ConfigureControllerWifiServiceType.Tcp:
                    return _tcpService;
                case ConfigureControllerWifiServiceType.Blufi:
                    return _blufiConfigureService;
                default:
                    return null;
            }
        }
    }
}
