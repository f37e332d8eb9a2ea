/*
 * Groups counts for a subscription: points, active points, billable quantities, controllers and
 * several module categories. Every field is a plain integer set by whoever fills the response.
 */
namespace Elnorex.Models.Api.v2
{
    public class SubscriptionPointsResponse
    {
        public int NoOfPts { get; set; }
        public int NoOfActivePts { get; set; }
        public int NoOfBillableQty { get; set; }
        public int NoOfBillableCropSteeringCopilotZones { get; set; }
        public int NoOfBillableCropSteeringCopilotProbes { get; set; }
        public int NoOfControllers { get; set; }
        public int NoOfESMs { get; set; }
        public int NoOfBACNetAnalogs { get; set; }
        public int NoOfSubstrateProbes { get; set; }
        public int NoOfAllOtherModules { get; set; }
        public int NoOfActiveSensorPts { get; set; }
        public int NoOfConfiguredDevices { get; set; }
    }
}
