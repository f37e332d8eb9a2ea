/*
 * Flat record for one blueprint: audit timestamps and IP addresses, name and state, start and end
 * times, organization, template reference fields and an optional room. It has no behavior, so
 * every value is whatever the code that fills it assigns.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class Blueprint_View
    {
        public int Id { get; set; }
        public DateTime CreateTimestamp { get; set; }
        public DateTime? UpdateTimestamp { get; set; }
        public DateTime? DeleteTimestamp { get; set; }
        public Guid Guid { get; set; }
        /// <summary>
        /// CreateIpAddress is held as raw bytes, while the update and delete addresses are strings.
        /// </summary>
        public byte[] CreateIpAddress { get; set; }
        public string UpdateIpAddress { get; set; }
        public string DeleteIpAddress { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public byte State { get; set; }
        public DateTime? StartTimestamp { get; set; }
        public DateTime? EndTimestamp { get; set; }
        public bool IsTemplate { get; set; }
        public int OrganizationId { get; set; }
        /// <summary>
        /// The template Guid, Id and Name are independent nullable values, and nothing here keeps
        /// them consistent with each other.
        /// </summary>
        public Guid? BlueprintTemplateGuid { get; set; }
        public int? BlueprintTemplateId { get; set; }
        public string BlueprintTemplateName { get; set; }

        public int? RoomId { get; set; }
        public Guid? RoomGuid { get; set; }
    }
}
