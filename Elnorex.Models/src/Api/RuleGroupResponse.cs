/*
 * Returns a rule group's id, name, active and read-only flags, and its optional folder, container
 * and room links.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class RuleGroupResponse
    {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public Boolean IsActive { get; set; }
        public Guid? RuleGroupFolderId { get; set; }
        public Guid? ContainerId { get; set; }
        public Guid? RoomId { get; set; }
        public Boolean IsReadOnly { get; set; }
    }
}
