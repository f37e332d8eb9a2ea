/*
 * Extends DoneEntryView with a bindable Title and TitleWidthRequest, each written straight into
 * the inherited FormTitleLabel by a static change callback, and forwards taps to the inherited
 * TappedCommand.
 */
using System;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public partial class LabeledDoneEntryView : DoneEntryView
    {
        public static BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(DoneEntryView), default(string), BindingMode.TwoWay, null, onTitleChanged);

        /// <summary>
        /// The default of 100 never reaches the label, because the callback only runs when the
        /// value changes.
        /// </summary>
        public static BindableProperty TitleWidthRequestProperty =
            BindableProperty.Create("TitleWidthRequest", typeof(int), typeof(DoneEntryView), 100, BindingMode.TwoWay, null, onTitleWidthRequestChanged);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public int TitleWidthRequest
        {
            get => (int)GetValue(TitleWidthRequestProperty);
            set => SetValue(TitleWidthRequestProperty, value);
        }

        public LabeledDoneEntryView(): base()
        {
            InitializeComponent();
            AddEntryToStackLayout();
        }

        static void onTitleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledDoneEntryView doneEntryView))
            {
                return;
            }
            doneEntryView.FormTitleLabel.Text = (string)newValue;
        }

        static void onTitleWidthRequestChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledDoneEntryView doneEntryView))
            {
                return;
            }
            // Unlike LabeledControl, no icon width is subtracted; the whole request goes to the
            // title label.
            doneEntryView.FormTitleLabel.WidthRequest = (int)newValue;
        }

        private void tapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // There is no null check, so TappedCommand must be set before the first tap; it always
            // receives a null parameter.
            TappedCommand.Execute(null);
        }
    }
}
