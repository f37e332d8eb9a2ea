/*
 * Plain data row linking a device to one rule and that rule's rule group, with the container,
 * module and optional room where the device sits. Rows come either from a filled result set or
 * from Create, which sets only part of the fields.
 */
using System;

namespace Elnorex.Models.StoredProcedureResults
{

    public class DeviceRulesLocationDataSql
    {
        public Guid DeviceGuid { get; set; }

        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        public bool DeviceIsShared { get; set; }

        public Guid ContainerGuid { get; set; }

        public string ContainerName { get; set; }

        public int ContainerId { get; set; }

        public Guid ModuleGuid { get; set; }

        public string ModuleName { get; set; }

        public int ModuleId { get; set; }

        public Guid? RoomGuid { get; set; }

        public string RoomName { get; set; }

        public int? RoomId { get; set; }

        public Guid RuleGuid { get; set; }

        public int RuleId { get; set; }

        public string RuleName { get; set; }

        public bool RuleIsActive { get; set; }

        public string RuleType { get; set; }

        public Guid RuleGroupGuid { get; set; }

        public int RuleGroupId { get; set; }

        public string RuleGroupName { get; set; }

        public bool RuleGroupIsActive { get; set; }

        public bool RuleGroupIsHidden { get; set; }

        /// <summary>
        /// Fills the device Guid and name, the room Guid and name, and the rule group and rule
        /// fields; the Guid parameters named deviceId and roomId go to DeviceGuid and RoomGuid. The
        /// numeric ids, container and module fields and DeviceIsShared keep their defaults (0,
        /// null, Guid.Empty, false), and RoomGuid always gets a value here, though the property
        /// allows null.
        /// </summary>
        public static DeviceRulesLocationDataSql Create(Guid deviceId, string deviceName, Guid roomId, string roomName, Guid ruleGroupId, string ruleGroupName, bool ruleGroupActive, bool ruleGroupHidden, Guid ruleId, string ruleName, bool ruleActive, string ruleType)
        {
            return new DeviceRulesLocationDataSql
            {
                DeviceGuid = deviceId,
                DeviceName = deviceName,                
                RuleGroupGuid = ruleGroupId,
                RuleGroupName = ruleGroupName,
                RuleGroupIsActive = ruleGroupActive,
                RuleGroupIsHidden = ruleGroupHidden,
                RuleGuid = ruleId,
                RuleName = ruleName,
                RuleIsActive = ruleActive,
                RuleType = ruleType,
                RoomName = roomName,
                RoomGuid = roomId
            };
        }
    }
}
