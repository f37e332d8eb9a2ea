// Stands in for Telerik.XamarinForms.Input.RadCalendar, CalendarCell, CalendarDayCell and CalendarCellStyle:
// a calendar view that keeps its selected date and raises SelectionChanged when it changes, and the callback
// that styles its cells.
using System;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadCalendar : View
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar),
            propertyChanged: (bindable, oldValue, newValue) => ((RadCalendar)bindable).SelectionChanged?.Invoke(bindable, new ValueChangedEventArgs<object>(newValue)));

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public event EventHandler<ValueChangedEventArgs<object>> SelectionChanged;

        public Func<CalendarCell, CalendarCellStyle> SetStyleForCell { get; set; }
    }

    public abstract class CalendarCell
    {
    }

    public class CalendarDayCell : CalendarCell
    {
        public DateTime Date { get; set; }
    }

    public class CalendarCellStyle
    {
        public Color TextColor { get; set; }

        public double FontSize { get; set; }

        public Color BackgroundColor { get; set; }
    }
}
