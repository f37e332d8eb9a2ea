/*
 * Report source that asynchronously returns BACnet failure records and exception summaries as
 * collections.
 */
using Elnorex.Services.AppInsights.Models;
using Elnorex.Services.DeviceReports.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Services
{
    public interface IInsightsReportService
    {
        Task<IEnumerable<BacnetFailures>> GetBacnetFailures();

        Task<IEnumerable<ExceptionSummary>> GetExceptionSummary();
    }
}
