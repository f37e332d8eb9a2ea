/*
 * Builds, for one id, a tally of the active and inactive rules that refer to it and a reference
 * per rule. AddActiveRule and AddInactiveRule each bump their own counter and append to the same
 * RuleReferences list. So ActiveRuleCount plus InactiveRuleCount equals the list's length as long
 * as only these methods change them.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2.IODetails
{
    public class IODetailResponse
    {
        public IODetailResponse(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; set; }
        public int ActiveRuleCount { get; set; }
        public int InactiveRuleCount { get; set; }
        /// <summary>
        /// Starts empty so the Add methods can append at once. A reference does not record whether
        /// its rule was active; only the counters do.
        /// </summary>
        public List<RuleReferenceResponse> RuleReferences { get; set; } = new List<RuleReferenceResponse>();

        public void AddActiveRule(Guid ruleGuid, EntityTypeEnum entityType, string ruleName, Guid roomId, string roomName, Guid ruleGroupId, string ruleGroupName, bool isHidden)
        {
            ActiveRuleCount++;
            RuleReferences.Add(new RuleReferenceResponse(ruleGuid, entityType, ruleName, roomId, roomName, ruleGroupId, ruleGroupName, isHidden));
        }
        public void AddInactiveRule(Guid ruleGuid, EntityTypeEnum entityType, string ruleName, Guid roomId, string roomName, Guid ruleGroupId, string ruleGroupName, bool isHidden)
        {
            InactiveRuleCount++;
            RuleReferences.Add(new RuleReferenceResponse(ruleGuid, entityType, ruleName, roomId, roomName, ruleGroupId, ruleGroupName, isHidden));
        }

    }
    public class RuleReferenceResponse
    {
        public RuleReferenceResponse(Guid ruleGuid, EntityTypeEnum entityType, string ruleName, Guid roomId, string roomName, Guid ruleGroupId, string ruleGroupName, bool isHidden)
        {
            Guid = ruleGuid;
            EntityType = entityType;
            // RuleType is the enum's name as text, so EntityTypeEnum.Room gives "Room". It is
            // fixed here and does not follow later changes to EntityType.
            RuleType = entityType.ToString();
            DisplayName = ruleName;
            RoomId = roomId;
            RoomName = roomName;
            RuleGroupId = ruleGroupId;
            RuleGroupName = ruleGroupName;
            IsHiddenRuleGroup = isHidden;
        }

        public Guid Guid { get; set; }
        public string RuleType { get; set; }
        public EntityTypeEnum EntityType { get; set; }
        public string DisplayName { get; set; }
        public Guid RoomId { get; set; }
        public string RoomName { get; set; }
        public Guid RuleGroupId { get; set; }
        public string RuleGroupName { get; set; }
        public bool IsHiddenRuleGroup { get; set; }
    }
}
