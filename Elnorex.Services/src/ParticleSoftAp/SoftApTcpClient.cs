/*
 * Puts a Particle SoftAP configuration object behind the ISoftApTcpClient interface. Callers use
 * it to scan for access points, read the device id and public key, then send network credentials
 * and a connect request by index. Every method awaits the matching call on the one SoftAPConfig
 * built in the constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnorex.Mobile.Services;
using Particle.Setup;
using Particle.Setup.Models;

namespace Elnorex.Services.ParticleSoftAp
{
    public class SoftApTcpClient : ISoftApTcpClient
    {
        private readonly SoftAPConfig _softApConfig;

        /// <summary>
        /// The optional wrapper is null when omitted. It is passed unchanged to the SoftAPConfig
        /// that all calls share.
        /// </summary>
        public SoftApTcpClient(ITcpClientWrapper tcpClientWrapper = null)
        {
            _softApConfig = new SoftAPConfig(tcpClientWrapper);
        }

        public async Task<IEnumerable<SoftAPScanAP>> GetAvailableAccessPoints()
        {
            return await _softApConfig.GetScanAPsAsync();
        }

        public async Task<SoftAPDeviceId> GetDeviceId()
        {
            return await _softApConfig.GetDeviceIdAsync();
        }

        public async Task<SoftAPPublicKey> GetPublicKey()
        {
            return await _softApConfig.GetPublicKeyAsync();
        }

        public async Task<int> PostConfigureAp(int index, SoftAPScanAP scanAp, string password, SoftAPPublicKey publicKey)
        {
            return await _softApConfig.SetConfigureAPAsync(index, scanAp, password, publicKey);
        }
        
        public async Task<int> PostConnectAp(int index)
        {
            return await _softApConfig.SetConnectAPAsync(index);
        }
    }
}
