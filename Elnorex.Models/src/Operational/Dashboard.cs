/*
 * A named dashboard that can point at an organization, a container and a room through nullable
 * ids, and holds its items and a ChartDuration.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    public class Dashboard : ApiEntity
    {
        public int? OrganizationId { get; set; }
        public int? ContainerId { get; set; }
        public string Name { get; set; }
        public int ChartDuration { get; set; }

        public virtual Organization Organization { get; set; }
        public virtual Container Container { get; set; }
        /// <summary>
        /// Items has no initializer, so a new Dashboard holds null here until it is assigned.
        /// </summary>
        public virtual ICollection<DashboardItem> Items { get; set; }

        public int? RoomId { get; set; }
        public virtual Room Room { get; set; }
    }
}
