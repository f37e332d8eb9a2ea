/*
 * Sends HTTP requests to a data API and a reporting API and turns each JSON response body into a
 * list of T, and builds the endpoint paths those requests use. Every request method shares one
 * static HttpClient. Each one creates a new HttpRequestMessage, adds headers or a body, sends it,
 * reads the body as a string and deserializes it with Json.NET. Most of the static URL builders
 * return relative paths. Callers pass these as the url argument to the reporting methods, which
 * join them to baseUrl by plain string concatenation.
 */
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Elnorex.Services
{
    public class DataApiService : IDataApiService
    {
        /// <summary>
        /// Created once and shared by all instances and all concurrent calls, so per-request
        /// settings go on each HttpRequestMessage and never on this client.
        /// </summary>
        private static readonly HttpClient httpClient;

        static DataApiService()
        {
            httpClient = new HttpClient();
        }

        /// <summary>
        /// The key travels in the gl-dataapi-key header. The body must be a JSON array, because
        /// Json.NET throws when it cannot map the body onto List&lt;T&gt;.
        /// </summary>
        public async Task<IEnumerable<T>> GetDataAPI<T>(string url, string key) where T : class, new()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add("gl-dataapi-key", key);

            HttpResponseMessage response = await httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        /// <summary>
        /// Ids is sent exactly as given in a StringContent, which defaults to text/plain with
        /// UTF-8, so the caller must already have formatted it the way the server expects.
        /// </summary>
        public async Task<IEnumerable<T>> PostDataAPI<T>(string url, string key, string Ids) where T : class, new()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Headers.Add("gl-dataapi-key", key);
            request.Content = new StringContent(Ids);

            HttpResponseMessage response = await httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        /// <summary>
        /// Unlike the Databricks builders, this returns an absolute URL that includes baseUrl. The
        /// enum is written by its name, and both timestamps use the fixed pattern yyyy-MM-dd
        /// HH:mm:ss, whose space is not URL-escaped here.
        /// </summary>
        public static string SensorSummaryUrl(string baseUrl, SensorType sensorType, DateTime startTimestamp, DateTime endTimestamp)
        {
            return string.Format("{0}/api/RoomDashboardData/sensor/{1}/summary?startTimestamp={2:yyyy-MM-dd HH:mm:ss}&endTimestamp={3:yyyy-MM-dd HH:mm:ss}",
                 baseUrl,
                 sensorType,
                 startTimestamp,
                 endTimestamp
                 );
        }



        /// <summary>
        /// Each unit of measure is sent as its underlying integer, so an enum member with value 2
        /// produces the header value "2". The headers are added in the order temperature, TDS,
        /// light, VPD, which differs from the parameter order.
        /// </summary>
        public async Task<IEnumerable<T>> GetReportingAPI<T>(string baseUrl, string url, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure) where T : class, new()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseUrl + url);
            request.Headers.Add("UOM-Temp", ((int)tempUnitOfMeasure).ToString());
            request.Headers.Add("UOM-TDS", ((int)tdsUnitOfMeasure).ToString());
            request.Headers.Add("UOM-Light", ((int)lightLevelUnitOfMeasure).ToString());
            request.Headers.Add("UOM-VPD", ((int)vpdUnitOfMeasure).ToString());

            HttpResponseMessage response = await httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        /// <summary>
        /// Same request as the overload above but with no unit-of-measure headers, so the server
        /// applies its own defaults.
        /// </summary>
        public async Task<IEnumerable<T>> GetReportingAPI<T>(string baseUrl, string url) where T : class, new()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseUrl + url);

            HttpResponseMessage response = await httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        /// <summary>
        /// The request object is serialized to JSON and sent as a UTF-8 application/json body.
        /// </summary>
        public async Task<IEnumerable<T>> PostReportingAPI<T>(string baseUrl, string url, BaseIORequest baseRequest) where T : class, new()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, baseUrl + url);
            request.Content = new StringContent(JsonConvert.SerializeObject(baseRequest), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        /// <summary>
        /// Behaves the same as the two-argument GetReportingAPI: a plain GET to baseUrl plus url
        /// with no extra headers.
        /// </summary>
        public async Task<IEnumerable<T>> GetReportingSensorReadingAPI<T>(string baseUrl, string url) where T : class, new()
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseUrl + url);

            HttpResponseMessage response = await httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<T>>(content);
        }

        /// <summary>
        /// startTime goes through string.Format with no format string, so its text follows the
        /// current thread culture, unlike the journal builders below that fix the pattern.
        /// entityGuid and bin are inserted unescaped.
        /// </summary>
        public static string DatabricksSensorReportingUrl(string entityGuid, int entityType, DateTime startTime, string bin)
        {
            return string.Format("/api/databricks/ChartDataPoints?entityGuid={0}&entityType={1}&startTimestamp={2}&interval={3}",
                entityGuid, entityType, startTime, bin);
        }

        /// <summary>
        /// A null moduleGuid is formatted as an empty string, which yields moduleId=&amp; in the
        /// query. Non-null Guids use the default hyphenated form.
        /// </summary>
        public static string DatabricksSensorRangeReportingUrl(Guid controllerGuid, Guid? moduleGuid, DateTime startTime, string bin)
        {
            return string.Format("/api/databricks/SensorReadingSummaries?controllerId={0}&moduleId={1}&startTimestamp={2}&interval={3}",
                controllerGuid, moduleGuid, startTime, bin);
        }

        /// <summary>
        /// entityId fills the entityType query parameter. A null dayNightOption leaves
        /// daynightoption empty, and includeHourly is written as True or False.
        /// </summary>
        public static string DatabricksJournalSensorDataUrl(Guid entityGuid, int entityId, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId, bool includeHourly, int? dayNightOption, int interval)
        {
            return string.Format("/api/databricks/JournalSensorData?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&interval={4}&daynightoption={5}&organizationId={6}&includeHourly={7}",
                entityGuid, entityId, startTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), endTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), interval, dayNightOption, organizationId, includeHourly);
        }

        public static string DatabricksJournalDeviceDataUrl(Guid entityGuid, int entityId, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId)
        {
            return string.Format("/api/databricks/JournalDeviceData?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&organizationId={4}",
                entityGuid, entityId, startTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), endTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), organizationId);
        }

        /// <summary>
        /// Takes no time range, so the query carries only the entity and organization identifiers.
        /// </summary>
        public static string DatabricksLatestControllerDataUrl(Guid entityGuid, int entityId, Guid organizationId)
        {
            return string.Format("/api/databricks/LatestControllerDataPoints?entityGuid={0}&entityType={1}&organizationId={2}",
                entityGuid, entityId, organizationId);
        }

        public static string DatabricksJournalControllerSensorsUrl(IEnumerable<Guid> entityGuids, int entityId, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId)
        {
            // Two Guids give "g1,g2" in a single entityGuid parameter, and an empty sequence
            // leaves that parameter with no value.
            var joinedIds = string.Join(",", entityGuids);
            return string.Format("/api/databricks/JournalControllerSensors?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&organizationId={4}",
                joinedIds, entityId, startTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), endTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), organizationId);
        }
        /// <summary>
        /// Same query shape and Guid joining as the sensors builder, aimed at the devices endpoint.
        /// </summary>
        public static string DatabricksJournalControllerDevicesUrl(IEnumerable<Guid> entityGuids, int entityId, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId)
        {
            var joinedIds = string.Join(",", entityGuids);
            return string.Format("/api/databricks/JournalControllerDevices?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&organizationId={4}",
                joinedIds, entityId, startTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), endTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), organizationId);
        }
        /// <summary>
        /// Both timestamps use the fixed pattern, so the output does not depend on culture.
        /// </summary>
        public static string DatabricksJournalDataPointHourliesUrl(Guid entityGuid, int entityId, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId)
        {
            return string.Format("/api/databricks/JournalDataPointHourlies?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&organizationId={4}",
                entityGuid, entityId, startTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), endTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), organizationId);
        }

        /// <summary>
        /// The path points to the portaldata endpoint. The timestamps are formatted with
        /// culture-dependent DateTime.ToString, and excludeZeroValues is written as False unless
        /// the caller sets it.
        /// </summary>
        public static string DatabricksPortalDataPointsUrl(Guid entityGuid, int entityType, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId, bool excludeZeroValues = false)
        {
            return string.Format("/api/portaldata/PortalDataPoints?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&organizationId={4}&excludeZeroValues={5}", entityGuid, entityType, startTimestamp, endTimestamp, organizationId, excludeZeroValues);
        }

        public static string DatabricksPortalDeviceStatesUrl(Guid entityGuid, int entityType, DateTime startTimestamp, DateTime endTimestamp, Guid organizationId, bool excludeZeroValues = false)
        {
            return string.Format("/api/portaldata/PortalDeviceStates?entityGuid={0}&entityType={1}&startTimestamp={2}&endTimestamp={3}&organizationId={4}&excludeZeroValues={5}", entityGuid, entityType, startTimestamp, endTimestamp, organizationId, excludeZeroValues);
        }

        /// <summary>
        /// The interpolated string has no holes and no braces, so string.Format returns the literal
        /// path unchanged.
        /// </summary>
        public static string DatabricksOrgDashboardReadingsUrl()
        {
            return string.Format($"/api/databricks/OrgDashboardReadings");
        }
        /// <summary>
        /// isLatest becomes True or False through bool.ToString before string.Format sees it, and
        /// the resulting text has no braces left for string.Format to act on.
        /// </summary>
        public static string DatabricksOrgDashboardDeviceStatesUrl(bool isLatest = false)
        {
            return string.Format($"/api/databricks/OrgDashboardDeviceStates?isLatest={isLatest}");
        }
    }
}
