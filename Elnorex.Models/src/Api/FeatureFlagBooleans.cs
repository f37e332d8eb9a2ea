namespace Elnorex.Models.Api
{
    /// <summary>
    /// The feature flags of a customer or an organization (FeatureFlag/FeatureFlags), one boolean per flag.
    /// </summary>
    public class FeatureFlagBooleans
    {
    }
}
