namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A named group of a controller's modules.
    /// </summary>
    public class ModuleGroup : ApiEntity
    {
        public string Name { get; set; }
    }
}
