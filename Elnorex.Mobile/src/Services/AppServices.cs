/*
 * The services the App builds once and every page shares; App's static properties read and set
 * them here.
 */
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Services;
using Elnorex.Services.CloudApi;

namespace Elnorex.Mobile.Services
{
    public class AppServices : IAppServices
    {
        public IApplicationService ApplicationService { get; set; }

        public ICloudApiClient CloudApiClient { get; set; }

        public IRulesUpdateService RulesUpdateService { get; set; }

        public ISensorReadingConverter SensorReadingConverter { get; set; }

        public IMixPanelService MixPanelService { get; set; }
    }
}
