/*
 * Joins one Customer to one Notification and keeps that customer's own seen time and hide-until
 * time, each null until set.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class CustomerNotification : TransactionalEntity
    {
        public int CustomerId { get; set; }
        public int NotificationId { get; set; }
        public DateTime? SeenTimestamp { get; set; }
        public DateTime? HideUntilTimestamp { get; set; }

        public virtual Customer Customer { get; set; }
        public virtual Notification Notification { get; set; }
    }
}
