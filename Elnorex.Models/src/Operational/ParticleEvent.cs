/*
 * Stored record of a published event: name, string payload, optional version and publish time,
 * tied to a container by ContainerId and optionally to a notification.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class ParticleEvent : ApiEntity
    {
        public int ContainerId { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public int? Version { get; set; }
        public DateTime PublishTimestamp { get; set; }
        public int? NotificationId { get; set; }
        public virtual Container Container { get; set; }
        public virtual Notification Notification { get; set; }
    }
}
