/*
 * Runs two fixed Application Insights queries over the last 24 hours through the injected API and
 * turns each result row into a report object. The first gives summed BACnet read and write failure
 * counts per device, image version and metric. The second gives exception counts per message,
 * device, image version and method. Rows are read by column position, so each mapping depends on
 * the column order set by its query's summarize clause. Both methods return an empty list when the
 * query result is null, and both let query or mapping errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Services.AppInsightsApi;
using Elnorex.Services.AppInsights.Models;
using Elnorex.Services.DeviceReports.Models;
using Newtonsoft.Json.Linq;

namespace Elnorex.Services
{
    public class InsightsReportService : IInsightsReportService
    {
        private readonly IAppInsightsApi _appInsightsApi;

        public InsightsReportService(IAppInsightsApi appInsightsApi)
        {
            _appInsightsApi = appInsightsApi;
        }

        public async Task<IEnumerable<BacnetFailures>> GetBacnetFailures()
        {
            // Keeps only device, image and metric groups whose 24-hour total is above 100. The
            // output columns are DeviceId, ModuleImageVersion, name and sum_value, in that order,
            // which sets the indexes used below.
            var query = "customMetrics | where timestamp >= ago(24h) | where isnotempty( customDimensions ) | where name == 'MstpIntervalFailedWritesCount' or name == 'MstpIntervalFailedReadsCount' or name == 'IpIntervalFailedWritesCount' or name == 'IpIntervalFailedReadsCount' | summarize sum(value) by tostring(customDimensions['DeviceId']), tostring(customDimensions['ModuleImageVersion']), name | where sum_value > 100";
            var queryResults = await _appInsightsApi.GetQueryData(query);
            if (queryResults == null)
                return new List<BacnetFailures>();

            var bacnetFailures = new List<BacnetFailures>();

            foreach (JToken result in queryResults)
            {
                BacnetFailures bacnetFailure = new BacnetFailures();
                // For example, "MstpIntervalFailedWritesCount" becomes "MstpFailedWritesCount".
                bacnetFailure.BacnetFailureType = result[2].ToString().Replace("Interval", "");
                bacnetFailure.Sum = result[3].ToString();
                // Column 1 is the module image version, and it is stored in ImageUri.
                bacnetFailure.ImageUri = result[1].ToString();
                bacnetFailure.AzureDeviceId = result[0].ToString();
                bacnetFailures.Add(bacnetFailure);
            }
            return bacnetFailures.ToArray();
        }

        public async Task<IEnumerable<ExceptionSummary>> GetExceptionSummary()
        {
            // The output columns are outerMessage, DeviceId, ModuleImageVersion, method and
            // event_count, which sets the indexes below. Method (column 3) is not copied.
            var query = "exceptions | where timestamp >= ago(24h) | where isnotempty( customDimensions ) | summarize event_count=count() by outerMessage, tostring(customDimensions['DeviceId']), tostring(customDimensions['ModuleImageVersion']), method | where event_count > 100";

            var summary = new List<ExceptionSummary>();

            var queryResults = await _appInsightsApi.GetQueryData(query);

            if (queryResults == null)
                return new List<ExceptionSummary>();
            foreach (var result in queryResults)
            {
                var exceptionSummary = new ExceptionSummary
                {
                    ExceptionMessage = result[0].ToString(),
                    EventCount = result[4].ToString(),
                    ModuleImage = result[2].ToString(),
                    DeviceId = result[1].ToString(),
                };

                // Every row gets the same link from the API, not one specific to its own
                // exception.
                exceptionSummary.AppFailureUri = _appInsightsApi.GetFailuresSummaryUri();
                summary.Add(exceptionSummary);
            }
            return summary;
        }
    }
}
