/*
 * Declares the asynchronous calls a client makes to a device's soft-AP setup service: reading its
 * id, public key, greeting and visible access points, and posting configure and connect requests.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elnorex.Services.SoftAp.Models;

namespace Elnorex.Services.SoftAp
{
    public interface ISoftApWebServiceClient
    {
        Task<IEnumerable<Scan>> GetAvailableAccessPoints();

        Task<DeviceIdResponse> GetDeviceId();

        Task<string> GetHello();

        Task<PublicKeyResponse> GetPublicKey();

        Task<ConfigureApResponse> PostConfigureAp(ConfigureApRequest request);

        Task<ConnectApResponse> PostConnectAp(ConnectApRequest request);
    }
}
