/*
 * Describes a rule group within a required container. RoomId and RuleGroupFolderId are optional
 * links to a room and a folder.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class RuleGroup
    {
        [Required]
        public Guid ContainerId { get; set; }
        public Guid? RoomId { get; set; }

        [Required]
        public String Name { get; set; }

        [Required]
        public Boolean IsActive { get; set; }

        public Guid? RuleGroupFolderId { get; set; }
    }
}
