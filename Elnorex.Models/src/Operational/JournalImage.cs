namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A photo in a controller's journal, or attached to a user task; Data is the image, base64 encoded.
    /// </summary>
    public class JournalImage : ApiEntity
    {
        public string Data { get; set; }
    }
}
