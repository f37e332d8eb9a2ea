using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    /// <summary>
    /// A room (or a controller shown as a room) on the facility page: its state, its controllers, its devices, manual
    /// tasks and alerts, and the features the client shows for it.
    /// </summary>
    public class RoomPageResponse
    {
        public RoomPageResponse()
        {
            ControllerMetadata = new List<ControllerMetadataResponse>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public EntityTypeEnum EntityType { get; set; }
        public RoomStatus Status { get; set; }
        public RoomUsage UsageType { get; set; }
        public BlueprintState? BlueprintStatus { get; set; }
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// The room's controller; null when the room spans several controllers (see ControllerMetadata).
        /// </summary>
        public Guid? ControllerId { get; set; }
        public string SerialNumber { get; set; }
        public int? FirmwareVersion { get; set; }
        public List<ControllerMetadataResponse> ControllerMetadata { get; set; }

        public bool IsOutOfService { get; set; }
        public bool IsReadonly { get; set; }
        public bool SupportsStreaming { get; set; }
        public bool SupportsMotorControlPositioning { get; set; }
        public bool EnableInlineDosing { get; set; }
        public UIFeature UIFeatures { get; set; }

        public List<AlertSummaryResponse> Alerts { get; set; }
        public List<DevicePageItemSummary> Devices { get; set; }
        public List<ManualTasksItemSummary> ManualTasks { get; set; }
    }
}
