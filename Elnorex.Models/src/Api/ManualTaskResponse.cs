/*
 * Manual task rule as returned to clients. It adds Id and DatabaseId to the request fields and
 * makes IsActive and IsDeviceOverride non-nullable. It also exposes controller metadata and
 * per-module-group throttles.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using Elnorex.Models.Api.v2;

namespace Elnorex.Models.Api
{
    public class ManualTaskResponse : IRuleResponse
    {
        /// <summary>
        /// ControllerMetadata starts as an empty list, so callers can add entries without a null
        /// check.
        /// </summary>
        public ManualTaskResponse()
        {
            ControllerMetadata = new List<ControllerMetadataResponse>();
        }

        [Required]
        public Guid Id { get; set; }
        [Required]
        public int? DatabaseId { get; set; }

        [Required]
        public Guid RuleGroupId { get; set; }
        public Guid? DeviceId { get; set; }
        public Guid? DosingRecipeId { get; set; }
        [Required]
        public TimeSpan Duration { get; set; }
        public byte? Throttle { get; set; }
        public string BacnetValue { get; set; }
        public bool IsDeviceOverride { get; set; }
        [Required]
        public bool IsActive { get; set; }
        public string DisplayName { get; set; }
        public SetpointVariables? SetpointOption { get; set; }
        public IEnumerable<Guid> AdditionalDeviceIds { get; set; }
        public IEnumerable<byte?> AdditionalThrottles { get; set; }
        public IEnumerable<string> AdditionalBacnetValues { get; set; }
        public IEnumerable<bool> AdditionalIsDeviceOverrides { get; set; }

        /// <summary>
        /// Lazily yields DeviceId first, even when it is null, followed by every additional id.
        /// With DeviceId null and AdditionalDeviceIds {a, b}, the sequence is null, a, b. When
        /// AdditionalDeviceIds is null, only DeviceId is yielded.
        /// </summary>
        public IEnumerable<Guid?> GetDeviceIds()
        {
            yield return DeviceId;

            if (AdditionalDeviceIds == null)
                yield break;

            foreach (var id in AdditionalDeviceIds)
                yield return id;
        }

        public List<ControllerMetadataResponse> ControllerMetadata { get; set; }

        /// <summary>
        /// Defaults to an empty array, so enumeration works when nothing is assigned.
        /// </summary>
        public IEnumerable<ModuleGroupRuleThrottle> ModuleGroupRuleThrottles { get; set; } = new ModuleGroupRuleThrottle[] { };

    }
}
