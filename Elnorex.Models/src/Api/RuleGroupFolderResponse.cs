/*
 * Maps a RuleGroupFolder entity to a response holding its Guid as Id, its name and its container's
 * Guid.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class RuleGroupFolderResponse
    {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public Guid ContainerId { get; set; }

        /// <summary>
        /// Reads ruleGroupFolder.Container.Guid, so the folder's Container must be loaded before
        /// this call.
        /// </summary>
        public static RuleGroupFolderResponse FromRuleGroupFolder(RuleGroupFolder ruleGroupFolder)
        {
            var result = new RuleGroupFolderResponse()
            {
                Id = ruleGroupFolder.Guid,
                ContainerId = ruleGroupFolder.Container.Guid,
                Name = ruleGroupFolder.Name
            };
            
            return result;
        }
    }
}
