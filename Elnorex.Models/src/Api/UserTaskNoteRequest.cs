/*
 * Note attached to a task, with optional start, completion and duration times and a data payload
 * described by its MIME type string.
 */
using System;

namespace Elnorex.Models.Api
{
    public class UserTaskNoteRequest
    {
        public DateTime? StartedTimestamp { get; set; }

        public DateTime? CompletedTimestamp { get; set; }

        public TimeSpan? Duration { get; set; }

        public string Data { get; set; }

        public string MimeType { get; set; }

        public string Note { get; set; }
    }
}
