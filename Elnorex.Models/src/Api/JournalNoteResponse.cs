/*
 * A journal note as the API returns it, copied from the stored JournalNote entity.
 */
using System;

namespace Elnorex.Models.Api
{
    public class JournalNoteResponse
    {
        public Guid Id { get; set; }
        public string Body { get; set; }
        public DateTime CreateTimestamp { get; set; }

        /// <summary>
        /// The entity's Guid becomes Id; a null journalNote throws NullReferenceException.
        /// </summary>
        public static JournalNoteResponse CreateFromEntity(Operational.JournalNote journalNote)
        {
            return new JournalNoteResponse
            {
                Id = journalNote.Guid,
                Body = journalNote.Body,
                CreateTimestamp = journalNote.CreateTimestamp
            };
        }
    }
}
