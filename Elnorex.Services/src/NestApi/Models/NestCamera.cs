/*
 * One camera's state as read from the data model, with snake_case names matching the JSON keys.
 */
namespace Elnorex.Services.NestApi.Models
{
    public class NestCamera
    {
        public string device_id { get; set; }
        public string where_name { get; set; }
        public string name { get; set; }
        public bool is_online { get; set; }
        public bool is_streaming { get; set; }
        public string web_url { get; set; }
        public string app_url { get; set; }
        public bool is_public_share_enabled { get; set; }
        public string public_share_url { get; set; }
        /// <summary>
        /// Rewrites each /live occurrence to /embedded/live, and stays null when public_share_url
        /// is null.
        /// </summary>
        public string public_share_embedded_url => public_share_url?.Replace("/live", "/embedded/live");
        public string snapshot_url;
    }
}
