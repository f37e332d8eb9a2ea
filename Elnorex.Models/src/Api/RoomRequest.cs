/*
 * Carries a room's name, description, status, grouping, usage, parent, area and controller. Name
 * must be 3 to 100 characters, so a two-letter name fails validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class RoomRequest
    {
        [Required]
        [StringLength(100, MinimumLength = 3)]
        public String Name { get; set; }

        public String Description { get; set; }

        public RoomStatus Status { get; set; }

        public String NoticeMessage { get; set; }

        public RoomGroupType GroupType { get; set; }

        public RoomUsage UsageType { get; set; }

        public Guid? ParentRoomId { get; set; }

        public Decimal? AreaSqrft { get; set; }

        public Guid? ControllerId { get; set; }

        /// <summary>
        /// The name doubles as the description, status starts Idle, the group type is Room and
        /// usage defaults to Production. ParentRoomId, AreaSqrft and NoticeMessage stay unset.
        /// </summary>
        public static RoomRequest GenerateRoom(String name, Guid controllerId, RoomUsage usage = RoomUsage.Production)
        {
            return new RoomRequest()
            {
                Name = name,
                Description = name,
                Status = RoomStatus.Idle,
                ControllerId = controllerId,
                GroupType = RoomGroupType.Room,
                UsageType = usage
            };
        }
    }
}
