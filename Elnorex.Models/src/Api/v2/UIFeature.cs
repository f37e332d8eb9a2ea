/*
 * Builds the set of navigation sections to show, as flags that all start true. Factories pick a
 * preset: the default shows everything, with dosing recipes toggled by the caller; the third-party
 * preset keeps only dashboard, devices and alerts; the out-of-service preset hides all. The
 * selection helpers choose between the default and third-party presets from a controller product
 * type or a room flag.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class UIFeature
    {
        public bool ShowDashboard { get; set; } = true;
        public bool ShowDevices { get; set; } = true;
        public bool ShowRules { get; set; } = true;
        public bool ShowAlert { get; set; } = true;
        public bool ShowManualTasks { get; set; } = true;
        public bool ShowIrrigation { get; set; } = true;
        public bool ShowActiveRuns { get; set; } = true;
        public bool ShowSetpoints { get; set; } = true;
        public bool ShowDosingRecipes { get; set; } = true;

        public UIFeature()
        {
        }

        // To be used as constant.
        public static UIFeature CreateDefault(bool enabledInlineDosing = false)
        {
            // Only the dosing flag differs from the all-true initial values; each call returns a
            // new instance.
            return new UIFeature
            {
                ShowDosingRecipes = enabledInlineDosing
            };
        }

        // To be used as constant.
        public static UIFeature CreateThirdParty()
        {
            // Sets every flag explicitly, so changing the initial values leaves this preset
            // unchanged.
            return new UIFeature
            {
                ShowDashboard = true,
                ShowDevices = true,
                ShowRules = false,
                ShowManualTasks = false,
                ShowIrrigation = false,
                ShowSetpoints = false,
                ShowActiveRuns = false,
                ShowDosingRecipes = false,
                ShowAlert = true,
            };
        }

        // To be used as constant.
        public static UIFeature OutOfService()
        {
            return new UIFeature
            {
                ShowDashboard = false,
                ShowDevices = false,
                ShowRules = false,
                ShowManualTasks = false,
                ShowIrrigation = false,
                ShowSetpoints = false,
                ShowActiveRuns = false,
                ShowDosingRecipes = false,
                ShowAlert = false,
            };
        }

        public static UIFeature CreateFromControllerProductType(ProductType? productType, bool showDosing)
        {
            // A null product type falls back to the default with dosing off, ignoring showDosing.
            if (productType == null)
                return CreateDefault(false);

            switch (productType)
            {
                // These two product types get the third-party preset, where dosing is hidden
                // regardless of showDosing; any other type gets the default with showDosing.
                case ProductType.NorrorexGcx:
                case ProductType.AranetBaseStation:
                    return CreateThirdParty();
                default:
                    return CreateDefault(showDosing);
            }
        }

        public static UIFeature CreateForRoom(bool isRoomAllThirdParty, bool enabledInlineDosing)
        {
            // When isRoomAllThirdParty is true, the reduced preset is used and enabledInlineDosing
            // is ignored.
            if (isRoomAllThirdParty)
                return CreateThirdParty();

            return CreateDefault(enabledInlineDosing);
        }
    }
}
