/*
 * Records one alert activation for a sensor alert: when it began, an optional end, and an optional
 * link to a notification.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class SensorAlertActivation
    {
        public int Id { get; set; }

        public int SensorAlertId { get; set; }

        public DateTime ActivateTimestamp { get; set; }

        public DateTime? DeactivateTimestamp { get; set; }

        public int? NotificationId { get; set; }

        public virtual SensorAlert SensorAlert { get; set; }

        public virtual Notification Notification { get; set; }
    }
}
