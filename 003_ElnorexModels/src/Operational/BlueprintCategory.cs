/*
 * Byte codes for kinds of automation plan. None (0) is the default, and 4 to 49 and 51 to 59 have
 * no member.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum BlueprintCategory : byte
    {
        None = 0,
        Lighting = 1,
        Environment = 2,
        Irrigation = 3,
        Alerts = 50, // Leaving space for future categories
        Tasks = 60,

        /// <summary>
        /// Other names of the categories above.
        /// </summary>
        Alert = Alerts,
        Light = Lighting,
        UserTask = Tasks
    }
}
