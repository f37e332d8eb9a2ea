using System;

namespace Elnorex.Models.Api.v2
{
    /// <summary>
    /// One room or piece of equipment of an organization's room page.
    /// </summary>
    public class RoomPageItemResponse
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsRoom { get; set; }
    }
}
