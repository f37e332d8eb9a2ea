namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A tag attached to an entity of any kind, named by its type and id.
    /// </summary>
    public class EntityTag : ApiEntity
    {
        public EntityTypeEnum ParentEntityType { get; set; }

        public int ParentEntityId { get; set; }

        public string TagValue { get; set; }
    }
}
