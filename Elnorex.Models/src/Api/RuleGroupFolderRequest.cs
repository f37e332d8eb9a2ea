/*
 * Names a rule group folder and the container it belongs to.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class RuleGroupFolderRequest
    {
        public String Name { get; set; }
        public Guid ContainerId { get; set; }
    }
}
