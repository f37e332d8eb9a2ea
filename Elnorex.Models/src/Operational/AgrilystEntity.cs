namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A controller's or a sensor metric's entry in the Agrilyst crop-management service, kept so the two stay linked.
    /// </summary>
    public class AgrilystEntity : ApiEntity
    {
    }
}
