/*
 * Notification priorities spaced ten apart; Normal = 0 is the default value.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum NotificationPriority : Int32
    {
        Normal = 0,
        Warning = 10,
        Critical = 20,
    }
}
