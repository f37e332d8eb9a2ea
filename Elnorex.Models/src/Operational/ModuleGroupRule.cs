namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Applies a schedule, sensor trigger or timer to the modules of a module group.
    /// </summary>
    public class ModuleGroupRule : Entity
    {
        public virtual ModuleGroup ModuleGroup { get; set; }
    }
}
