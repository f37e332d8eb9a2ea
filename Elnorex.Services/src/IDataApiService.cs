/*
 * Fetches collections of typed items from data and reporting endpoints. Every method returns an
 * IEnumerable of T, where T must be a class with a parameterless constructor. Reporting calls take
 * a base URL and a relative URL separately. One GET overload also takes units for temperature,
 * TDS, VPD and light level, and the POST variant takes a BaseIORequest.
 */
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Services
{
    public interface IDataApiService
    {
        Task<IEnumerable<T>> GetDataAPI<T>(string url, string key) where T : class, new();
        /// <summary>
        /// Ids is passed as a single string rather than a collection.
        /// </summary>
        Task<IEnumerable<T>> PostDataAPI<T>(string url, string key, string Ids) where T : class, new();
        Task<IEnumerable<T>> GetReportingAPI<T>(string baseUrl, string url, UnitOfMeasure tempUnitOfMeasure, UnitOfMeasure tdsUnitOfMeasure, UnitOfMeasure vpdUnitOfMeasure, UnitOfMeasure lightLevelUnitOfMeasure) where T : class, new();
        Task<IEnumerable<T>> GetReportingAPI<T>(string baseUrl, string url) where T : class, new();
        Task<IEnumerable<T>> PostReportingAPI<T>(string baseUrl, string url, BaseIORequest baseRequest) where T : class, new();
        Task<IEnumerable<T>> GetReportingSensorReadingAPI<T>(string baseUrl, string url) where T : class, new();
    }
}
