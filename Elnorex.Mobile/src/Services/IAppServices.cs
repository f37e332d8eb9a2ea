/*
 * Groups the application, cloud API, rules update and sensor reading converter services behind a
 * single interface.
 */
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Services;
using Elnorex.Services.CloudApi;

namespace Elnorex.Mobile.Services
{
    public interface IAppServices
    {
        IApplicationService ApplicationService { get; }
        ICloudApiClient CloudApiClient { get; }
        IRulesUpdateService RulesUpdateService { get; }
        ISensorReadingConverter SensorReadingConverter { get; }
    }
}
