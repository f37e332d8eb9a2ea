/*
 * Holds a controller's identity, product type and firmware status, and provides static helpers
 * that gather or look up ids across a collection of these records. The short Generate overload
 * forwards to the full one with all five firmware-status values null. GenerateForManualTask sets
 * DatabaseRuleId and leaves product and firmware status unset. The id-gathering helpers put the
 * given primary id first and then add the others from the collection. Every helper accepts a null
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class ControllerMetadataResponse
    {
        public Guid ControllerId { get; set; }
        public string ControllerName { get; set; } = string.Empty;
        public string ControllerDeviceId { get; set; } = string.Empty;
        public string ControllerEdgeDeviceId { get; set; }
        public int? FirmwareVersion { get; set; }
        public ProductType? ProductType { get; set; }
        public ProductSubtype? ProductSubtype { get; set; }
        public int? DatabaseRuleId { get; set; }

        public bool? HasLatestFirmwareVersion { get; set; }
        public bool? LatestFirmwareVersionIsPending { get; set; }
        public bool? RequiresFirmwareUpdate { get; set; }
        public string LatestFirmwareUpgradeWarning { get; set; }
        public string RequiredFirmwareUpdateMessage { get; set; }


        public static ControllerMetadataResponse Generate(
            Guid controllerId,
            string name,
            string deviceId,
            string edgeDeviceId,
            int? firmwareVersion,
            ProductType? productType,
            ProductSubtype? productSubtype)
        {
            // Leaves HasLatestFirmwareVersion null, which IsEspFirmwareUpdateAvailable treats as
            // not having the latest version.
            return Generate(controllerId, name, deviceId, edgeDeviceId, firmwareVersion, productType, productSubtype, null, null, null, null, null);
        }

        public static ControllerMetadataResponse Generate(
            Guid controllerId,
            string name,
            string deviceId,
            string edgeDeviceId,
            int? firmwareVersion,
            ProductType? productType,
            ProductSubtype? productSubtype,
            bool? hasLatestFirmwareVersion,
            bool? latestFirmwareVersionIsPending,
            bool? requiresFirmwareUpdate,
            string latestFirmwareUpgradeWarning,
            string requiredFirmwareUpdateMessage)
        {
            return new ControllerMetadataResponse
            {
                ControllerId = controllerId,
                ControllerName = name,
                ControllerDeviceId = deviceId,
                ControllerEdgeDeviceId = edgeDeviceId,
                FirmwareVersion = firmwareVersion,
                ProductType = productType,
                ProductSubtype = productSubtype,
                HasLatestFirmwareVersion = hasLatestFirmwareVersion,
                LatestFirmwareVersionIsPending = latestFirmwareVersionIsPending,
                RequiresFirmwareUpdate = requiresFirmwareUpdate,
                LatestFirmwareUpgradeWarning = latestFirmwareUpgradeWarning,
                RequiredFirmwareUpdateMessage = requiredFirmwareUpdateMessage
            };
        }

        public static ControllerMetadataResponse GenerateForManualTask(
            Guid controllerId,
            string name,
            string deviceId,
            string edgeDeviceId,
            int? firmwareVersion,
            int databaseRuleId)
        {
            return new ControllerMetadataResponse
            {
                ControllerId = controllerId,
                ControllerName = name,
                ControllerDeviceId = deviceId,
                ControllerEdgeDeviceId = edgeDeviceId,
                FirmwareVersion = firmwareVersion,
                DatabaseRuleId = databaseRuleId
            };
        }

        /// <summary>
        /// The given deviceId leads the result. Controllers are skipped when blank or when they
        /// match it ignoring case, but Distinct then compares with case. For example, deviceId "A1"
        /// with controllers "a1", "B2", "B2" gives ["A1", "B2"], while "b2" and "B2" would both
        /// remain. A null or blank deviceId is omitted and every non-blank controller id is kept.
        /// </summary>
        public static string[] GetDeviceIds(IEnumerable<ControllerMetadataResponse> controllerMetadata, string deviceId)
        {
            var deviceIds = new List<string>();

            if (!string.IsNullOrWhiteSpace(deviceId))
            {
                deviceIds.Add(deviceId);
            }

            if (controllerMetadata != null)
            {
                foreach (var controller in controllerMetadata)
                {
                    if (!string.IsNullOrWhiteSpace(controller.ControllerDeviceId) && !string.Equals(deviceId, controller.ControllerDeviceId, StringComparison.OrdinalIgnoreCase))
                    {
                        deviceIds.Add(controller.ControllerDeviceId);
                    }
                }
            }

            return deviceIds.Distinct().ToArray();
        }

        /// <summary>
        /// Follows the same steps as GetDeviceIds, applied to ControllerEdgeDeviceId.
        /// </summary>
        public static string[] GetEdgeDeviceIds(IEnumerable<ControllerMetadataResponse> controllerMetadata, string edgeDeviceId)
        {
            var deviceIds = new List<string>();

            if (!string.IsNullOrWhiteSpace(edgeDeviceId))
            {
                deviceIds.Add(edgeDeviceId);
            }

            if (controllerMetadata != null)
            {
                foreach (var controller in controllerMetadata)
                {
                    if (!string.IsNullOrWhiteSpace(controller.ControllerEdgeDeviceId) && !string.Equals(edgeDeviceId, controller.ControllerEdgeDeviceId, StringComparison.OrdinalIgnoreCase))
                    {
                        deviceIds.Add(controller.ControllerEdgeDeviceId);
                    }
                }
            }

            return deviceIds.Distinct().ToArray();
        }

        /// <summary>
        /// controllerId is always first, even when it is Guid.Empty. Distinct removes repeats among
        /// the others.
        /// </summary>
        public static Guid[] GetControllerIds(IEnumerable<ControllerMetadataResponse> controllerMetadata, Guid controllerId)
        {
            var controllerIds = new List<Guid>();

            controllerIds.Add(controllerId);
            if (controllerMetadata != null)
            {
                foreach (var controller in controllerMetadata)
                {
                    if (controller.ControllerId != controllerId)
                    {
                        controllerIds.Add(controller.ControllerId);
                    }
                }
            }

            return controllerIds.Distinct().ToArray();
        }

        /// <summary>
        /// Returns the first non-blank device id whose controller matches, skipping null entries. A
        /// null or empty controllerId gives null straight away.
        /// </summary>
        public static string GetControllerDeviceId(IEnumerable<ControllerMetadataResponse> controllerMetadata, Guid? controllerId)
        {
            if (controllerId == null || controllerId == Guid.Empty)
            {
                return null;
            }
            if (controllerMetadata != null)
            {
                foreach (var controller in controllerMetadata)
                {
                    if (controller != null && controller.ControllerId == controllerId && !string.IsNullOrWhiteSpace(controller.ControllerDeviceId))
                    {
                        return controller.ControllerDeviceId;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Matching here uses ==, which is case-sensitive, unlike the OrdinalIgnoreCase checks in
        /// GetDeviceIds. The first matching controller with a non-empty id wins.
        /// </summary>
        public static Guid? GetControllerId(IEnumerable<ControllerMetadataResponse> controllerMetadata, string deviceId)
        {
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return null;
            }

            if (controllerMetadata != null)
            {
                foreach (var controller in controllerMetadata)
                {
                    if (controller != null && controller.ControllerDeviceId == deviceId && controller.ControllerId != Guid.Empty)
                    {
                        return controller.ControllerId;
                    }
                }
            }
            return null;
        }

        public bool IsEspFirmwareUpdateAvailable()
        {
            bool softwareUpdateAvailable =  false;
            // With a null FirmwareVersion, both lifted comparisons make the condition false, so
            // the result is false. Version 999 and versions below 300 also give false.
            if (FirmwareVersion != 999 && FirmwareVersion >= 300)
            {
                // A null HasLatestFirmwareVersion counts as false, so an update is reported as
                // available.
                softwareUpdateAvailable =  !HasLatestFirmwareVersion.GetValueOrDefault();
            }

            return softwareUpdateAvailable;
        }
    }
}
