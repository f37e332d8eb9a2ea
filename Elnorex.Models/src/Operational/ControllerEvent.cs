/*
 * An event recorded for a controller, with a long key, its name, data payload, publish and create
 * times, and an optional link to a notification.
 */
namespace Elnorex.Models.Operational
{
  using System;

  public class ControllerEvent : IEntity<long>
  {
    // Public properties
    public long Id { get; set; }
    public int ContainerId { get; set; }
    public string Name { get; set; }
    public string Data { get; set; }
    public int? Version { get; set; }
    public DateTime PublishTimestamp { get; set; }
    public DateTime CreateTimestamp { get; set; }
    public int? NotificationId { get; set; }

    // Navigation properties
    public virtual Container Container { get; set; }
    public virtual Notification Notification { get; set; }
  }
}
