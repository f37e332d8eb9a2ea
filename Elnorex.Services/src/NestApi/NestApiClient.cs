/*
 * Reads the full device data model from the developer API through one shared client. Instance
 * hands out a single cached client under a lock, and GetDataModel asks the inherited GetResponse
 * to fetch the API root and deserialize it into NestDataModel.
 */
namespace Elnorex.Services.NestApi
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using global::Elnorex.Services.NestApi.Models;
    using global::Elnorex.Services.WebServices;
    using Newtonsoft.Json;

    public class NestApiClient : WebServiceClient
    {
        private const string _nestApiUrl = "https://developer-api.nest.com";
        private static NestApiClient _client;
        private static object _lock = new object();
        private static string _accessToken;

        private NestApiClient(string accessToken, int timeout = 10000) : base(new Uri(_nestApiUrl), accessToken, timeout)
        {
        }

        public static NestApiClient Instance(string accessToken, int timeout = 10000)
        {
            lock (_lock)
            {
                // A different token replaces the cached client. The timeout only matters when a
                // client is built, so a repeat call with the same token ignores it.
                if (_client == null || _accessToken != accessToken)
                {
                    _client = new NestApiClient(accessToken, timeout);
                    _accessToken = accessToken;
                }

                return _client;
            }
        }

        public async Task<NestDataModel> GetDataModel()
        {
            return await GetResponse<NestDataModel>(_nestApiUrl);
        }
    }
}
