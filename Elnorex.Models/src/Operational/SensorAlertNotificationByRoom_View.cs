/*
 * Flat record of one sensor alert activation paired with a notification and a room. It carries
 * sensor, room and notification identifiers along with the notification's type, priority and
 * payload text. It holds data only.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class SensorAlertNotificationByRoom_View
    {
        public int Id { get; set; }
        /// <summary>
        /// Nullable even though the notification Guid is not, so a row can lack an activation Guid.
        /// </summary>
        public Guid? SensorAlertActivationGuid { get; set; }
        public int SensorAlertId { get; set; }
        public DateTime ActiveTimestamp { get; set; }
        /// <summary>
        /// Nullable, unlike ActiveTimestamp, so an activation can exist without a deactivation
        /// time.
        /// </summary>
        public DateTime? DeactivateTimestamp { get; set; }
        public DateTime? DeleteTimestamp { get; set; }
        public int NotificationId { get; set; }
        public int SensorId { get; set; }
        public Guid SensorGuid { get; set; }
        public string SensorName { get; set; }
        public int RoomId { get; set; }
        public Guid RoomGuid { get; set; }
        public string RoomName { get; set; }
        public string RoomDescription { get; set; }
        public byte RoomStatus { get; set; }
        public int RoomOrganization { get; set; }
        public int NotificationType { get; set; }
        public int NotificationPriority { get; set; }
        public string NotificationData { get; set; }
        public Guid NotificationGuid { get; set; }
    }
}
