/*
 * Models a crop run with its lifecycle state, start and end times and room, tied to blueprints
 * through CropRunConfiguration rows. Each configuration pairs one crop run with one blueprint and
 * one advanced rules program, by id and by navigation property.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Api;
using Elnorex.Models.Operational.SetpointPrograms;

namespace Elnorex.Models.Operational
{
    public class CropRun : ApiEntity
    {
        public CropRun()
        {
            // Starts with an empty list so configurations can be added without a null check.
            this.CropRunConfigurations = new List<CropRunConfiguration>();
        }

        public BlueprintState State { get; set; }

        public string Name { get; set; }

        public DateTime? ReportedStarTime { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public virtual ICollection<CropRunConfiguration> CropRunConfigurations { get; set; }

        public int? RoomId { get; set; }

        public virtual Room Room { get; set; }
    }

    public class CropRunConfiguration : ApiEntity
    {
        public int CropRunId { get; set; }
        public virtual CropRun CropRun { get; set; }
        public int BluePrintId { get; set; }
        public virtual Blueprint Blueprint { get; set; }
        public int AdvancedRulesProgramId { get; set; }
        public virtual AdvancedRulesProgram AdvancedRulesProgram { get; set; }
    }
}
