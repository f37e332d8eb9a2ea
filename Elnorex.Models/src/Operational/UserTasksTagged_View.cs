/*
 * Flat record of a user task with audit fields, due/start/completion times, requesting, assigned
 * and completing customers, room and tag text. Two derived properties compute status from those
 * timestamps each time they are read.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class UserTasksTagged_View
    {
        public const string TAGSPLIT = "::";

        public int Id { get; set; }
        public DateTime CreateTimestamp { get; set; }
        public DateTime? UpdateTimestamp { get; set; }
        public DateTime? DeleteTimestamp { get; set; }
        public Guid Guid { get; set; }
        public byte[] CreateIpAddress { get; set; }
        public string UpdateIpAddress { get; set; }
        public string DeleteIpAddress { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? DueTimestamp { get; set; }
        public DateTime? StartedTimestamp { get; set; }
        public DateTime? CompletedTimestamp { get; set; }
        public TimeSpan? Duration { get; set; }
        public int PriorNotificationMinutes { get; set; }
        public byte Priority { get; set; }
        public int OrganizationId { get; set; }
        public int RequestedCustomerId { get; set; }
        public Guid RequestedCustomerGuid { get; set; }
        public int? AssignedCustomerId { get; set; }
        public Guid? AssignedCustomerGuid { get; set; }
        public int? CompletedCustomerId { get; set; }
        public Guid? CompletedCustomerGuid { get; set; }
        public int? RoomId { get; set; }
        public Guid? RoomGuid { get; set; }
        public string Tags { get; set; }
        /// <summary>
        /// Stored status value; CalculatedStatus never reads it, so the two can disagree.
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Checks in order: completed, started, past due, then Open. A completed task reports
        /// Complete even if also started, and a started task never reports PastDue. For example, a
        /// task not started and due an hour ago gives PastDue; one due tomorrow or with no due time
        /// gives Open. DueTimestamp is compared with DateTime.UtcNow regardless of its Kind.
        /// </summary>
        public UserTaskStatus CalculatedStatus
        {
            get
            {
                if (IsCompleted) return UserTaskStatus.Complete;
                if (StartedTimestamp.HasValue) return UserTaskStatus.Started;
                if (DueTimestamp.HasValue)
                {
                    if (DueTimestamp.Value < DateTime.UtcNow) return UserTaskStatus.PastDue;
                }

                return UserTaskStatus.Open;
            }
        }

        public bool IsCompleted => CompletedTimestamp.HasValue;

        /// <summary>
        /// The lifted comparison is false when DueTimestamp is null. Unlike CalculatedStatus, this
        /// is true for a started but incomplete task past its due time.
        /// </summary>
        public bool IsPastDue => DueTimestamp < DateTime.UtcNow && !IsCompleted;
    }
}
