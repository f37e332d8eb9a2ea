/*
 * Number of unread notifications for one notification type.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class NotificationUnreadCountByType
    {
        public NotificationType Type { get; set; }
        public int Count { get; set; }
    }
}
