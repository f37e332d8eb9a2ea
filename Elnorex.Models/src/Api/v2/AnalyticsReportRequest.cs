/*
 * Saved analytics report definitions. A request holds the name, period, optional default window
 * and series, and the response adds identifiers and a helper for adding series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class AnalyticsReportRequest
    {
        /// <summary>
        /// New requests default to the last-hour period with no series.
        /// </summary>
        public AnalyticsReportRequest()
        {
            Series = new List<ReportSeries>();
            Period = UIReportingPeriod.LastHour;
        }

        public Guid? CustomerId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        [Required]
        public UIReportingPeriod Period { get; set; }

        public DateTime? DefaultStartTime { get; set; }

        public DateTime? DefaultEndTime { get; set; }

        public List<ReportSeries> Series { get; set; }
    }

    public class AnalyticsReportResponse : AnalyticsReportRequest
    {
        public Guid Id { get; set; }
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// Appends one series without checking for duplicates, and the location argument becomes
        /// the series Room. Series is created in the base constructor, so this works unless Series
        /// was later set to null.
        /// </summary>
        public void AppendSeries(Guid location, Guid module, Guid metric, EntityTypeEnum entityType)
        {
            Series.Add(new ReportSeries()
            {
                Room = location,
                Module = module,
                Metric = metric,
                EntityType = entityType,
            });
        }
    }

    /// <summary>
    /// One chart line: room, module and metric identifiers plus the entity type they refer to.
    /// </summary>
    public class ReportSeries
    {
        [Required]
        public Guid Room { get; set; }

        [Required]
        public Guid Module { get; set; }

        [Required]
        public Guid Metric { get; set; }

        [Required]
        public EntityTypeEnum EntityType { get; set; }
    }
}
