using System;

namespace Elnorex.Models.Api
{
    public class JournalImageResponse
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The image, base64 encoded; null when the response was made without it.
        /// </summary>
        public string Data { get; set; }

        public DateTime CreateTimestamp { get; set; }

        public static JournalImageResponse CreateFromEntity(Operational.JournalImage journalImage, bool includeData)
        {
            return new JournalImageResponse
            {
                Id = journalImage.Guid,
                Data = includeData ? journalImage.Data : null,
                CreateTimestamp = journalImage.CreateTimestamp
            };
        }
    }
}
