/*
 * What a controller's firmware lets the app do.
 */
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Helpers
{
    public static class ControllerHelper
    {
        /// <summary>
        /// Whether the controller streams its readings, device states and task states as events
        /// (SignalR), so that the app need not poll for them.
        /// </summary>
        public static bool SupportsSignalRStreaming(this Container controller)
            => controller?.FirmwareOptions.EventStreaming == true;
    }
}
