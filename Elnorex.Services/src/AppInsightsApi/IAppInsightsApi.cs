/*
 * Contract for fetching query rows as JSON and getting a portal failures link.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Elnorex.Services.AppInsightsApi
{
    public interface IAppInsightsApi
    {
        Task<JToken> GetQueryData(string query);
        string GetFailuresSummaryUri();
    }
}
