namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Assigns an e-mail group to a controller or a sensor alert.
    /// </summary>
    public class EmailGroupAssignment : Entity
    {
        public virtual EmailGroup EmailGroup { get; set; }
    }
}
