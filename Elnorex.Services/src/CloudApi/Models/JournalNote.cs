using System;

namespace Elnorex.Services.CloudApi.Models
{
    /// <summary>
    /// A note the grower adds to a controller's journal for a day.
    /// </summary>
    public class JournalNote
    {
        public Guid ContainerId { get; set; }
        public string Body { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// A photo (base64) the grower adds to a controller's journal for a day.
    /// </summary>
    public class JournalImage
    {
        public Guid ContainerId { get; set; }
        public string Data { get; set; }
        public DateTime Date { get; set; }
    }
}
