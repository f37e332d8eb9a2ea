/*
 * Filter options for the task search screen: fixed priority and status choices, plus the
 * assignees, tags and rooms to offer.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class UserTaskSearchResponse
    {
        public UserTaskSearchResponse()
        {
            // Keys are display labels and values are what the filter uses: High 9, Normal 1 and
            // Low 0 for priority, and open, started, complete and pastdue for status. Only this
            // constructor can assign these two dictionaries.
            Priority = new Dictionary<string, int>();
            Priority.Add("High", 9);
            Priority.Add("Normal", 1);
            Priority.Add("Low", 0);

            Status = new Dictionary<string, string>();
            Status.Add("To Do", "open");
            Status.Add("In Progress", "started");
            Status.Add("Complete", "complete");
            Status.Add("Past Due", "pastdue");

            AssignedUsers = new List<Guid>();
            Rooms = new Dictionary<string, Guid>();
        }

        public Dictionary<string, int> Priority { get; private set; }

        public Dictionary<string, string> Status { get; private set; }

        public List<Guid> AssignedUsers { get; set; }

        public IEnumerable<string> Tags { get; set; }

        public Dictionary<string, Guid> Rooms { get; set; }
    }
}
