namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A change a customer made to an entity, kept for the change history.
    /// </summary>
    public class EntityUpdate : Entity
    {
    }
}
