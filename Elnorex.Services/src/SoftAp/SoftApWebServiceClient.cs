/*
 * Calls a device's soft access point endpoints through the WebServiceClient base: it lists scanned
 * networks, reads the device id and public key, checks /hello, and posts configure-ap and
 * connect-ap requests. The constructor is private, so one shared instance is created lazily
 * through Instance and reused by every caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Models;
using Elnorex.Services.SoftAp.Models;
using Newtonsoft.Json;
using Elnorex.Services.WebServices;

namespace Elnorex.Services.SoftAp
{
   public class SoftApWebServiceClient : WebServiceClient, ISoftApWebServiceClient
   {
      private static object _lock = new object();
      private static SoftApWebServiceClient _client;

      private SoftApWebServiceClient(Uri baseUri, string apiToken, int timeout = 10000) : base(baseUri, apiToken, timeout)
      {
      }

      public static SoftApWebServiceClient Instance(Uri baseUri, string apiToken, int timeout = 10000)
      {
         // The outer null test skips locking once the client exists, and the inner test stops two
         // racing threads from both constructing it. Later calls return the first instance and
         // ignore the baseUri, apiToken and timeout they pass.
         if (_client == null)
            lock (_lock)
               if (_client == null)
               {
                  _client = new SoftApWebServiceClient(baseUri, apiToken, timeout);
               }
         return _client;
      }

      public async Task<IEnumerable<Scan>> GetAvailableAccessPoints()
      {
         // Only the scans sequence leaves this class, since ScanApResponse is internal.
         var response = await GetResponse<ScanApResponse>("/scan-ap");
         return response.scans;
      }

      public async Task<DeviceIdResponse> GetDeviceId()
      {
         // Posts with a null body, so the endpoint receives no fields.
         return await Post<string, DeviceIdResponse>(null, "/device-id", "multipart/form-data");
      }

      public async Task<string> GetHello()
      {
         return await GetResponse("/hello", CancellationToken.None, 3000);
      }

      public async Task<PublicKeyResponse> GetPublicKey()
      {
         return await GetResponse<PublicKeyResponse>("/public-key");
      }

      public async Task<ConfigureApResponse> PostConfigureAp(ConfigureApRequest request)
      {
         return await Post<ConfigureApRequest, ConfigureApResponse>(request, "/configure-ap", "multipart/form-data");
      }

      public async Task<ConnectApResponse> PostConnectAp(ConnectApRequest request)
      {
         return await Post<ConnectApRequest, ConnectApResponse>(request, "/connect-ap", "multipart/form-data");
      }
   }
}
