/*
 * Byte codes for kinds of automation plan. None (0) is the default, and 4 to 49 and 51 to 59 have
 * no member.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum BlueprintCategory : byte
    {
        None = 0,
        Lighting = 1,
        Light = Lighting,
        Environment = 2,
        Irrigation = 3,
        Alerts = 50, // Leaving space for future categories
        Alert = Alerts,
        Tasks = 60,
        UserTask = Tasks
    }
}
