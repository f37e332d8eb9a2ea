/*
 * A contract for fetching a container's sensor readings and for turning one sensor's raw data
 * points into a reading. The aliases fix which Container, SensorReading and SensorResponse types
 * the signatures use.
 */
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Container = Elnorex.Services.CloudApi.Models.Container;
using SensorReading = Elnorex.Mobile.Areas.Dashboard.Models.SensorReading;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public interface ISensorsDashboardService
    {
        /// <summary>
        /// bypassDatabase defaults to false; pass true to ask for readings that skip the database.
        /// </summary>
        Task<SensorReading[]> GetSensorReadings(Container container, bool bypassDatabase = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Synchronous: it converts readings that are already loaded, using the product type.
        /// </summary>
        SensorReading GetSensorReading(SensorResponse sensor, ParticleDataPoints sensorReadings, ProductType productType);
    }
}
