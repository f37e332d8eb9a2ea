namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A named group of organizations (a partner and the organizations it serves).
    /// </summary>
    public class Domain : ApiEntity
    {
        public string Name { get; set; }
    }
}
