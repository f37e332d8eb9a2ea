/*
 * Builds the rules page payload for a room or for a single controller. It extends RoomPageResponse
 * with one list per rule kind plus rule groups and folders, each starting empty. The room overload
 * copies the room's data and adds metadata for each container in the room. It then clears the
 * single-controller fields for rooms with several controllers and picks UI features by
 * out-of-service state. The controller overload does the same for one controller.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using Newtonsoft.Json;

namespace Elnorex.Models.Api.v2.Rules
{
    using Container = Elnorex.Models.Operational.Container;

    public class RoomPageRulesResponse : RoomPageResponse
    {
        public IEnumerable<ManualTaskResponse> ManualTaskResponse { get; set; } = new List<ManualTaskResponse>();
        public IEnumerable<DeviceTimerResponse> DeviceTimerResponse { get; set; } = new List<DeviceTimerResponse>();
        public IEnumerable<DeviceScheduleResponse> DeviceScheduleResponse { get; set; } = new List<DeviceScheduleResponse>();
        public IEnumerable<DeviceSensorTriggerResponse> DeviceSensorTriggerResponse { get; set; } = new List<DeviceSensorTriggerResponse>();
        public IEnumerable<ScriptRuleResponse> ScriptRuleResponse { get; set; } = new List<ScriptRuleResponse>();
        public IEnumerable<SensorAlertResponse> SensorAlertResponse { get; set; } = new List<SensorAlertResponse>();

        public IEnumerable<RuleGroupResponse> RuleGroupResponse { get; set; } = new List<RuleGroupResponse>();
        public IEnumerable<RuleGroupFolderResponse> RuleGroupFolderResponse { get; set; } = new List<RuleGroupFolderResponse>();

        /// <summary>
        /// room.Container and room.Organization are read unguarded, so a null one throws. Product
        /// and ProductInventory may be null.
        /// </summary>
        public static RoomPageRulesResponse Generate(Room room, bool supportsStreaming)
        {
            var response = new RoomPageRulesResponse
            {
                Id = room.Guid,
                Name = room.Name,
                Status = room.Status,
                UsageType = room.UsageType,
                ControllerId = room.Container.Guid,
                SerialNumber = room.Container.DeviceId,
                SupportsStreaming = supportsStreaming,
                Alerts = new List<AlertSummaryResponse>(),
                EntityType = EntityTypeEnum.Room,
                Devices = new List<DevicePageItemSummary>(),
                ManualTasks = new List<ManualTasksItemSummary>(),
                FirmwareVersion = room.Container.FirmwareVersion,
                OrganizationId = room.Organization.Guid,
                EnableInlineDosing = room.GetEnableInlineDosing()

            };

            // Adds one metadata entry per container in the order GetContainersInRoom yields them.
            // ControllerMetadata is not created here and must already be non-null.
            foreach (var container in room.GetContainersInRoom())
            {
                response.ControllerMetadata.Add(ControllerMetadataResponse.Generate(container.Guid, container.Name, container.DeviceId, container.AzureEdgeDeviceId, container.FirmwareVersion, container.Product?.ProductType, container.ProductInventory?.ProductSubtype));
            }

            // A room spanning several controllers has no single id, serial number or firmware, so
            // the values taken from room.Container above are cleared. ControllerMetadata still
            // lists every controller.
            if (room.IsMultiControlerRoom)
            {
                response.ControllerId = null;
                response.SerialNumber = null;
                response.FirmwareVersion = null;
            }

            // Out-of-service features replace the room-based ones entirely.
            if (room.GetIsOutOfService())
            {
                response.IsOutOfService = true;
                response.UIFeatures = UIFeature.OutOfService();
            }
            else
            {
                // The features depend on whether every product in the room is third party and on
                // the room's inline dosing setting.
                response.UIFeatures = UIFeature.CreateForRoom(room.ContainsAllThirdPartyProducts(),
                    room.GetEnableInlineDosing());
            }

            return response;
        }

        public static RoomPageRulesResponse Generate(Container controller, bool supportsStreaming,
            bool motorControlPositioning, bool isReadOnly)
        {
            // Uses the controller's own Guid as Id and fixes the status to Idle and the usage to
            // NonProduction, where the room overload copies them. Alerts, Devices and ManualTasks
            // are not set here.
            var response = new RoomPageRulesResponse()
            {
                Id = controller.Guid,
                BlueprintStatus = null,
                Name = controller.Name,
                EntityType = EntityTypeEnum.Controller,
                Status = RoomStatus.Idle,
                UsageType = RoomUsage.NonProduction,
                SupportsStreaming = supportsStreaming,
                SupportsMotorControlPositioning = motorControlPositioning,
                IsReadonly = isReadOnly,
                OrganizationId = controller.Customer.Organization.Guid,
                EnableInlineDosing = controller.EnableInlineDosing
            };
            // Adds exactly one metadata entry, for this controller.
            response.ControllerMetadata.Add(ControllerMetadataResponse.Generate(controller.Guid, controller.Name, controller.DeviceId, controller.AzureEdgeDeviceId, controller.FirmwareVersion, controller.Product?.ProductType, controller.ProductInventory?.ProductSubtype));

            if (controller.IsOutOfService)
            {
                response.IsOutOfService = true;
                response.UIFeatures = UIFeature.OutOfService();
            }
            else
            {
                response.UIFeatures = UIFeature.CreateFromControllerProductType(controller.Product?.ProductType, controller.EnableInlineDosing);
                // Set after creation so ShowDosingRecipes follows EnableInlineDosing whatever
                // CreateFromControllerProductType chose. On the out-of-service branch it stays as
                // OutOfService set it.
                response.UIFeatures.ShowDosingRecipes = controller.EnableInlineDosing;
            }
            return response;
        }
    }
}
