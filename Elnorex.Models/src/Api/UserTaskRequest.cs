/*
 * Body for creating or updating a staff task. Title and priority are required, while assignee,
 * room, schedule times and tags are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class UserTaskRequest
    {
        public UserTaskRequest()
        {
            // Priority 0 is the value that UserTaskSearchResponse labels Low; Normal is 1 and High
            // is 9.
            Priority = 0;
        }

        [Required]
        public string Title { get; set; }

        public string Description { get; set; }

        [Required]
        public byte Priority { get; set; }

        public int PriorNotificationMinutes { get; set; }

        public string[] Tags { get; set; }

        public Guid? AssigneeCustomerId { get; set; }

        public DateTime? AvailableTimestamp { get; set; }

        public DateTime? DueTimestamp { get; set; }

        public DateTime? CompletedTimestamp { get; set; }

        public int? CompletedCustomerId { get; set; }

        public Guid? RoomId { get; set; }
    }
}
