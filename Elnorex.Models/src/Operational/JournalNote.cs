using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A note a user wrote in a controller's journal for a day, or against a user task.
    /// </summary>
    public class JournalNote : ApiEntity
    {
        public DateTime Date { get; set; }

        public string Body { get; set; }

        public virtual Container Container { get; set; }
    }
}
