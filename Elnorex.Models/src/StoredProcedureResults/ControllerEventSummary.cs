/*
 * Plain data row giving how many times one named event, with its event data, was counted for a
 * controller, alongside the user name, device id and firmware version.
 */
namespace Elnorex.Models.StoredProcedureResults
{
    public class ControllerEventSummary
    {
        public string UserName { get; set; }

        public int ControllerId { get; set; }

        public string ControllerName { get; set; }

        public string DeviceId { get; set; }

        public int? FirmwareVersion { get; set; }

        public string EventName { get; set; }

        public string EventData { get; set; }

        public int EventQty { get; set; }
    }
}
