/*
 * Pairs a weekday value with a mutable selection flag, so a list of days can be toggled one by
 * one.
 */
using System;

namespace Elnorex.Mobile.Areas.Rules.Models
{
    class DayOfWeekWrapper
    {
        public Elnorex.Models.Operational.DayOfWeek DayOfWeek { get; }

        public bool IsSelected { get; set; }

        public DayOfWeekWrapper( Elnorex.Models.Operational.DayOfWeek dayOfWeek )
        {
            DayOfWeek = dayOfWeek;
        }

        public override string ToString()
        {
            // Gives the enum member's name, or null for a value the enum does not define.
            return Enum.GetName( typeof( Elnorex.Models.Operational.DayOfWeek ), DayOfWeek );
        }
    }
}
