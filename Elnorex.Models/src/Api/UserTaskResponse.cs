/*
 * Task as returned to clients, with schedule, status, assignment and completion fields plus
 * attached notes and images. The constructor starts Notes and Data as empty lists, so a task
 * without attachments serializes them as empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class UserTaskResponse
    {
        public UserTaskResponse()
        {
            Notes = new List<JournalNoteResponse>();
            Data = new List<JournalImageResponse>();
        }

        public Guid Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime? AvailableTimestamp { get; set; }

        public DateTime? DueTimestamp { get; set; }

        public string Status { get; set; }

        public byte Priority { get; set; }

        public int PriorNotificationMinutes { get; set; }

        public DateTime? StartedTimestamp { get; set; }

        public DateTime? CompletedTimestamp { get; set; }

        public string[] Tags { get; set; }

        public TimeSpan? Duration { get; set; }

        public int? CompletedUserAccount { get; set; }

        public Guid? RoomId { get; set; }

        public string CreatedAccountId { get; set; }

        public Guid RequestedCustomerId { get; set; }

        public Guid? AssignedCustomerId { get; set; }

        public Guid? CompletedCustomerId { get; set; }

        public List<JournalImageResponse> Data { get; set; }

        public List<JournalNoteResponse> Notes { get; set; }

        /// <summary>
        /// Replaces Tags with the TagValue of each entity tag, keeping their order. An empty
        /// sequence gives an empty array and a null one throws.
        /// </summary>
        public void AppendTags(IEnumerable<EntityTag> tags)
        {
            Tags = tags.Select(x => x.TagValue).ToArray();
        }
    }
}
