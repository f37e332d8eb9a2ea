namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A notification raised for a module or a controller; Data holds its details as JSON.
    /// </summary>
    public class Notification : ApiEntity
    {
        public NotificationType Type { get; set; }

        public int? EntityId { get; set; }

        public EntityTypeEnum? EntityType { get; set; }

        public string Data { get; set; }
    }
}
