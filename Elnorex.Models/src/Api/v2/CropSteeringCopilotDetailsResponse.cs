/*
 * Reports an organization's Pro flag with a maximum non-Pro zone quantity and its current zone
 * count.
 */
namespace Elnorex.Models.Api.v2
{
    public class CropSteeringCopilotDetailsResponse
    {
        public bool OrganizationHasPro { get; set; }
        public int MaximumNonProZoneQty { get; set; }
        public int CurrentOrganizationZoneQty { get; set; }
    }
}
