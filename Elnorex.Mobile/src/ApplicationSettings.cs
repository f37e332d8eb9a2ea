/*
 * The app's fixed settings. The addresses of the cloud service and of a controller's soft-AP web
 * service come from the environment (ELNOREX_CLOUD_API_URI, ELNOREX_SOFTAP_URI) and default to
 * loopback; the soft-AP TCP address is read the same way by Particle.Setup.SoftAPConfig
 * (ELNOREX_SOFTAP_TCP_HOST / ELNOREX_SOFTAP_TCP_PORT). Web tabs are off; push notifications (on the
 * OneSignal stand-in) and the demo account are on. CurrentContainer is the controller the user has
 * selected.
 */
using System;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile
{
    public static class ApplicationSettings
    {
        public static Uri CloudApiUri { get; } = uriFromEnvironment("ELNOREX_CLOUD_API_URI", "http://127.0.0.1:5080/");

        public static Uri SoftApUri { get; } = uriFromEnvironment("ELNOREX_SOFTAP_URI", "http://127.0.0.1/");

        public static bool SupportWebTabs => false;

        public static bool IsOneSignalConfigured => true;

        public static bool DemoEnabled => true;

        public static Container CurrentContainer => App.ApplicationService?.SelectedController;

        public static string NewLine => Environment.NewLine;

        public static readonly Color AccentColour = Color.FromHex("4caf50");
        public static readonly Color ButtonDarkTextColour = Color.FromHex("212121");
        public static readonly Color DortaDexBlackColour = Color.FromHex("212121");
        public static readonly Color DortaDexWhiteColour = Color.White;
        public static readonly Color GradientBackgroundColor = Color.FromHex("1b3a24");
        public static readonly Color GradientButtonBackgroundColor = Color.FromHex("8bc34a");
        public static readonly Color HyperlinkColor = Color.FromHex("2196f3");
        public static readonly Color TabBackgroundColor = Color.FromHex("212121");
        public static readonly Color TabSelectColor = Color.FromHex("8bc34a");

        private static Uri uriFromEnvironment(string variable, string loopbackDefault)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return new Uri(string.IsNullOrWhiteSpace(value) ? loopbackDefault : value);
        }
    }
}
