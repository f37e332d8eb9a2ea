/*
 * Gathers rule groups under a named folder inside a container, optionally tied to a room. The
 * constructor starts RuleGroups as an empty list, and the annotations require a container id and a
 * name of at most 50 characters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class RuleGroupFolder : ApiEntity
    {
        public RuleGroupFolder()
        {
            RuleGroups = new List<RuleGroup>();
        }

        [Required]
        public int ContainerId { get; set; }
        [Required]
        [StringLength(50)]
        public string Name { get; set; }
        public virtual Container Container { get; set; }
        public virtual ICollection<RuleGroup> RuleGroups { get; set; }
        public int? RoomId { get; set; }
        public virtual Room Room { get; set; }
    }
}
