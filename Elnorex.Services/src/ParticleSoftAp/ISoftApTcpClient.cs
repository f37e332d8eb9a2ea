/*
 * The soft-AP setup steps as async calls: list access points, read the device id and public key,
 * then configure an access point with a password and that key, and connect to it by index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Particle.Setup.Models;

namespace Elnorex.Services.ParticleSoftAp
{
    public interface ISoftApTcpClient
    {
        Task<IEnumerable<SoftAPScanAP>> GetAvailableAccessPoints();

        Task<SoftAPDeviceId> GetDeviceId();

        Task<SoftAPPublicKey> GetPublicKey();

        Task<int> PostConfigureAp(int index, SoftAPScanAP scanAp, string password, SoftAPPublicKey publicKey);

        Task<int> PostConnectAp(int index);
    }
}
