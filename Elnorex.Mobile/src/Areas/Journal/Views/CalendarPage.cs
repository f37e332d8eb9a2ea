/*
 * Shows a full-page calendar that edits the journal view model's StartDate and EndDate and shades
 * every day between them. Each selection updates the model, and then a new calendar instance
 * replaces the page content, so the cell style callback runs again against the new range. A tap
 * after a range, or the first tap on this page, sets a single day. A tap after a single day
 * extends it into a range.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Elnorex.Mobile.Areas.Journal.Views
{
    internal class CalendarPage : ContentPage
    {
        private readonly Elnorex.Mobile.Areas.Journal.ViewModels.JournalViewModel _journalViewModel;
        /// <summary>
        /// Makes the first tap on this page start a new single-day selection, even when the model
        /// already holds a single day set elsewhere.
        /// </summary>
        private bool _isFirstSelection = true;

        public CalendarPage(Elnorex.Mobile.Areas.Journal.ViewModels.JournalViewModel journalViewModel)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            _journalViewModel = journalViewModel;
            Title = "Select Date or Range";
            Style = Styles.ContentPageStyle;
            assignNewCalendar();
        }

        private void assignNewCalendar()
        {
            RadCalendar radCalendar = new RadCalendar();
            radCalendar.SelectionChanged += radCalendar_OnSelectionChanged;
            radCalendar.SetStyleForCell = setStyleForCell;
            Content = radCalendar;
        }

        /// <summary>
        /// Days inside the inclusive StartDate to EndDate span get the highlight style. Returning
        /// null for non-day cells, or for days outside the span, leaves the calendar's default
        /// look.
        /// </summary>
        private CalendarCellStyle setStyleForCell(CalendarCell calendarCell)
        {
            CalendarDayCell cell = calendarCell as CalendarDayCell;

            if (cell == null || cell.Date < _journalViewModel.StartDate || cell.Date > _journalViewModel.EndDate)
            {
                return null;
            }
            return new CalendarCellStyle
            {
                TextColor = Styles.TextColor,
                FontSize = 20,
                BackgroundColor = Styles.ChartFillColor
            };
        }

        private void radCalendar_OnSelectionChanged(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<object> args)
        {

            if (args.NewValue == null)
            {
                return;
            }

            DateTime selectedDate = (DateTime) args.NewValue;
            
            // Example: with 10 March chosen as a single day, tapping 5 March gives StartDate 5 and
            // EndDate 10. The next tap finds the two dates different and resets both to the tapped
            // day. Tapping the same day again keeps a single day, so the tap after that still
            // extends the range.
            if (_isFirstSelection || _journalViewModel.StartDate == DateTime.MinValue || (_journalViewModel.EndDate != _journalViewModel.StartDate))
            {
                _journalViewModel.StartDate = selectedDate.Date;
                _journalViewModel.EndDate = selectedDate.Date;
                _isFirstSelection = false;
                
            }
            else
            {
                DateTime newEnd = selectedDate.Date;
                if (newEnd < _journalViewModel.StartDate)
                {
                    newEnd = _journalViewModel.StartDate;
                    _journalViewModel.StartDate = selectedDate.Date;
                }
                _journalViewModel.EndDate = newEnd;
            }
            // Queued instead of run inline, so the calendar raising this event is replaced only
            // after its handler returns.
            Device.BeginInvokeOnMainThread(assignNewCalendar);
        }
    }
}
