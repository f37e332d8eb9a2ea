/*
 * Two notification shapes for clients. The first carries activation, deactivation and seen times
 * plus a controller id. NotificationResponseV2 points at its subject through a generic entity id
 * and entity type.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class NotificationResponse
    {
        public Guid Id { get; set; }
        public DateTime ActivateTimestamp { get; set; }
        public DateTime? DeactivateTimestamp { get; set; }
        public DateTime? SeenTimestamp { get; set; }
        public NotificationType Type { get; set; }
        public object Data { get; set; }
        public Guid? ControllerId { get; set; }
    }

    public class NotificationResponseV2
    {
        public Guid Id { get; set; }
        public DateTime? SeenTimestamp { get; set; }
        public NotificationType Type { get; set; }
        public int? EntityId { get; set; } // ModuleId or ControllerId
        public EntityTypeEnum? EntityType { get; set; } // Module or Controller
        public object Data { get; set; }

        /// <summary>
        /// Copies the seen time from the customer-level record and every other field from its
        /// Notification. A null input or a null Notification throws NullReferenceException.
        /// </summary>
        public static NotificationResponseV2 Generate(CustomerNotification input)
        {
            return new NotificationResponseV2()
            {
                Id = input.Notification.Guid,
                SeenTimestamp = input.SeenTimestamp,
                Type = input.Notification.Type,
                EntityId = input.Notification.EntityId,
                EntityType = input.Notification.EntityType,
                Data = input.Notification.Data
            };
        }
    }
}
