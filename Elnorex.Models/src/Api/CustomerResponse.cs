/*
 * Read model of a customer that gathers profile, role flags, organization details, billing
 * identifiers, subscription counts and limits, security flags, and nested subscription and feature
 * objects into one response. It only holds data, and whatever fills it decides each value.
 */
using System;

namespace Elnorex.Models.Api
{
    public class CustomerResponse
    {
        public Guid Id { get; set; }
        public string EmailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberVerified { get; set; }
        /// <summary>
        /// DomainId is nullable, while OrganizationId is not and is Guid.Empty when it is never
        /// assigned.
        /// </summary>
        public Guid? DomainId { get; set; }
        public bool IsDomainAdmin { get; set; }
        public bool IsAccountAdmin { get; set; }
        public Guid OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public bool IsOrganizationAdmin { get; set; }
        public bool IsPartnerOrganization { get; set; }
        public bool IsReadOnlyAdmin { get; set; }
        public bool ReceiveOfflineNotifications { get; set; }
        public string StripeCustomerId { get; set; }
        public string StripeProductId { get; set; }
        public string StripeSubscriptionId { get; set; }
        public bool HasCameras { get; set; }
        public bool InsidersAccess { get; set; }
        public bool IsLockedOut { get; set; }
        public bool HasPaidSubscription { get; set; }
        public bool EnableCropSteering2 { get; set; }
        public bool DisableLegacyPortal { get; set; }
        public bool AllowManualTaskTrigger { get; set; }
        /// <summary>
        /// FeatureFlag, MockDataFlag and SubscriptionFlag are plain ints. Nothing here derives
        /// FeatureFlagBooleans from FeatureFlag.
        /// </summary>
        public int FeatureFlag { get; set; }
        public int MockDataFlag { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// TimeZoneOffset is nullable and independent of the TimeZone string, so each must be
        /// filled on its own.
        /// </summary>
        public int? TimeZoneOffset { get; set; }
        public string CountryCode { get; set; }
        public int SubscriptionFlag { get; set; }
        /// <summary>
        /// The organization counts and ActivePoints are non-nullable and read as 0 when they are
        /// not filled.
        /// </summary>
        public int OrgUserCount { get; set; }
        public int OrgControllerCount { get; set; }
        public int OrgModuleCount { get; set; }
        public int OrgSensorCount { get; set; }
        public int ActivePoints { get; set; }
        public int? BillableSubscriptionQty { get; set; }
        public string BillableSubscriptionLabel { get; set; }
        public int DataResolution { get; set; }
        /// <summary>
        /// The subscription limits are nullable, so a missing limit stays distinct from a limit of
        /// 0. The override is a separate value, and nothing in this class combines it with
        /// SubscriptionUserLimit.
        /// </summary>
        public int? SubscriptionUserLimit { get; set; }
        public int? SubscriptionUserLimitOverride { get; set; }
        public int? SubscriptionControllerLimit { get; set; }
        public int? SubscriptionSensorLimit { get; set; }
        public int? SubscriptionMinimumBillablePointQty { get; set; }
        public string ApiToken { get; set; }
        /// <summary>
        /// The multi-factor flags are independent booleans, and nothing here ties RequiresMFA to
        /// the email or SMS flags.
        /// </summary>
        public bool RequiresMFA { get; set; }
        public bool HasMultiFactorAuthEmail { get; set; }
        public bool HasMultiFactorAuthSMS { get; set; }
        /// <summary>
        /// SubscriptionDetails starts as an empty instance, so it is never null unless a null is
        /// assigned. The three nested objects below it start as null.
        /// </summary>
        public v2.SubscriptionDetailsResponse SubscriptionDetails { get; set; } = new v2.SubscriptionDetailsResponse();
        public v2.SubscriptionPointsResponse SubscriptionPoints { get; set; }
        public v2.CropSteeringCopilotDetailsResponse CropSteeringCopilotDetails { get; set; }
        public FeatureFlagBooleans FeatureFlagBooleans { get; set; }
    }
}
