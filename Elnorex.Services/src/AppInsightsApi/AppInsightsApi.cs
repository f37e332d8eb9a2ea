/*
 * Runs a query against an Application Insights style REST endpoint and builds an Azure portal link
 * to the component's failures page. GetQueryData creates a new HttpClient for each call, sends the
 * API key and a JSON Accept header, and applies the 60-second timeout. It then appends the escaped
 * query to the base URI and returns only the rows of the first table in the response.
 * GetFailuresSummaryUri needs no network call. It combines the subscription id, the fixed resource
 * group constant and the component name.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Elnorex.Services.AppInsightsApi
{
    public class AppInsightsApi : IAppInsightsApi
    {
        #region Member Variables
        private Uri _baseUri;
        private string _apiKey;
        private string _appId;
        private readonly string _subscriptionId;
        private readonly string _name;
        /// <summary>
        /// Used as the resource-group segment of the portal link built by GetFailuresSummaryUri.
        /// </summary>
        private const string _environment = "dortadexiot-prod";   // indicates production environment
        /// <summary>
        /// Passed to getNewClient by GetQueryData. A value of zero or less would leave HttpClient's
        /// default timeout in place.
        /// </summary>
        private int _timeout = 60;     //seconds, timeout for waiting for REST call to complete 
        #endregion

        #region Constructors
        public AppInsightsApi(Uri baseUri, string apiKey, string appId, string subscriptionId, string name)
        {
            _baseUri = baseUri;
            _apiKey = apiKey;
            _appId = appId;
            _subscriptionId = subscriptionId;
            _name = name;
        }
        #endregion

        #region Public Methods
        public async Task<JToken> GetQueryData(string query)
        {
            // A fresh client is created and disposed for each query, so no connection state
            // carries over between calls.
            using (var client = getNewClient(_timeout))
            {
                var uri = $"{_baseUri}{assemblyQueryPath(query)}";
                var response = await client.GetStringAsync(uri);
                return getRowData(response);
            }
        }

        public string GetFailuresSummaryUri()
        {
            return $"https://portal.azure.com/#@corp.dortadex.com/resource/subscriptions/{_subscriptionId}/resourceGroups/{_environment}/providers/microsoft.insights/components/{_name}/failures";
        }
        #endregion

        #region Private Methods
        private static JToken getRowData(string json)
        {
            // For a body like {"tables":[{"rows":[[1,"a"]]}]} this returns [[1,"a"]]. The "tables"
            // key is matched ignoring case, and any tables after the first are dropped.
            return JObject.Parse(json).GetValue("tables", StringComparison.CurrentCultureIgnoreCase)[0]["rows"];
        }

        private HttpClient getNewClient(int timeout = 0)
        {
            var client = new HttpClient
            {
                BaseAddress = _baseUri,
            };

            // Zero, the default, keeps HttpClient's built-in timeout rather than setting a
            // zero-second one.
            if (timeout > 0)
            {
                client.Timeout = TimeSpan.FromSeconds(timeout);
            }

            // Accept is cleared before the JSON type is added so that it is the only accepted
            // media type.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("X-Api-Key", _apiKey);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
        private string assemblyQueryPath(string query)
        {
            // EscapeDataString percent-encodes the query text, turning a space into %20 and '|'
            // into %7C, so query operators survive in the URL.
            return $"apps/{_appId}/query?query={Uri.EscapeDataString(query)}";
        }
        #endregion
    }
}
