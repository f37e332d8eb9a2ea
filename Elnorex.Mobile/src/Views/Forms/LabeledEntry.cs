/*
 * Builds a titled single-line field around an EntryWithSuffixView passed to LabeledControl. Each
 * bindable property here is forwarded to the inner view by a static change callback, and the inner
 * view's Text changes are copied back into Text. Taps anywhere on the field focus the entry
 * through the shared TapGestureRecognizer. An IsReadOnly change is caught through PropertyChanged,
 * because the base property has no callback, and swaps that tap command before forwarding the
 * flag.
 */
using System.Windows.Input;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    class LabeledEntry : LabeledControl
    {
        /// <summary>
        /// Written from the inner view's Text changes and pushed back by onTextChanged; an equal
        /// value ends the round trip.
        /// </summary>
        public static BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(LabeledEntry), default(string), BindingMode.OneWayToSource, null, onTextChanged);

        public static BindableProperty SuffixProperty =
            BindableProperty.Create("Suffix", typeof(string), typeof(LabeledEntry), default(string), BindingMode.TwoWay, null, onSuffixChanged);

        public static BindableProperty KeyboardProperty =
            BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(LabeledEntry), default(Keyboard), BindingMode.TwoWay, null, onKeyboardChanged);

        public static BindableProperty HelpersDisabledProperty =
            BindableProperty.Create("HelpersDisabled", typeof(bool), typeof(LabeledEntry), false, BindingMode.TwoWay, null, onHelpersDisabledChanged);

        public static BindableProperty CompletedCommandProperty =
            BindableProperty.Create("CompletedCommand", typeof(ICommand), typeof(LabeledEntry), default(ICommand), BindingMode.TwoWay, null, onCompletedCommandChanged);

        /// <summary>
        /// Nullable so that leaving it unset keeps the title label's own colour.
        /// </summary>
        public static BindableProperty TitleTextColorProperty =
            BindableProperty.Create("TitleTextColor", typeof(Color?), typeof(LabeledEntry), default(Color?), BindingMode.TwoWay, null, onTitleTextColorChanged);


        private readonly EntryWithSuffixView _entryWithSuffixView;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Suffix
        {
            get => (string)GetValue(SuffixProperty);
            set => SetValue(SuffixProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public bool HelpersDisabled
        {
            get => (bool)GetValue(HelpersDisabledProperty);
            set => SetValue(HelpersDisabledProperty, value);
        }

        public ICommand CompletedCommand
        {
            get => (ICommand)GetValue(CompletedCommandProperty);
            set => SetValue(CompletedCommandProperty, value);
        }

        public Color? TitleTextColor
        {
            get => (Color?)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }

        /// <summary>
        /// The base constructor stores this view as Control and builds the layout before this body
        /// runs.
        /// </summary>
        public LabeledEntry() : base(new EntryWithSuffixView { HorizontalOptions = LayoutOptions.FillAndExpand })
        {
            _entryWithSuffixView = (EntryWithSuffixView)Control;
            _entryWithSuffixView.SetEntryAsContent();
            _entryWithSuffixView.PropertyChanged += entryWithSuffixView_OnPropertyChanged;
            // The first tap command focuses both the wrapper and its inner entry;
            // onPropertyChanged replaces it on any IsReadOnly change.
            TapGestureRecognizer.Command = new Command(c =>
            {
                _entryWithSuffixView.Focus();
                _entryWithSuffixView.FocusInternalEntry();
            });
            PropertyChanged += onPropertyChanged;
        }

        void entryWithSuffixView_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only Text is mirrored; other property changes of the inner view are ignored.
            if (propertyChangedEventArgs.PropertyName != "Text")
            {
                return;
            }
            Text = _entryWithSuffixView.Text;
        }


        static void onCompletedCommandChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledEntry labeledEntry))
            {
                return;
            }
            // Forwarded as is, including null.
            labeledEntry._entryWithSuffixView.CompletedCommand = (ICommand)newValue;
        }

        static void onHelpersDisabledChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledEntry labeledEntry))
            {
                return;
            }
            labeledEntry._entryWithSuffixView.HelpersDisabled = (bool)newValue;
        }

        static void onKeyboardChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledEntry labeledEntry))
            {
                return;
            }
            labeledEntry._entryWithSuffixView.Keyboard = (Keyboard)newValue;
        }

        void onPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsReadOnly")
            {
                return;
            }

            // Read-only clears the command so taps do nothing; becoming editable installs a
            // command that focuses both the wrapper and its inner entry.
            TapGestureRecognizer.Command = IsReadOnly
                ? null
                : new Command(
                    c =>
                    {
                        _entryWithSuffixView.Focus();
                        _entryWithSuffixView.FocusInternalEntry();
                    });

            // This handler is the only path from the base IsReadOnly property to the inner view.
            _entryWithSuffixView.IsReadOnly = IsReadOnly;
        }

        static void onSuffixChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledEntry labeledEntry))
            {
                return;
            }
            labeledEntry._entryWithSuffixView.Suffix = (string)newValue;
        }

        static void onTextChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledEntry labeledEntry))
            {
                return;
            }
            labeledEntry._entryWithSuffixView.Text = (string)newValue;
        }

        static void onTitleTextColorChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // A null colour returns early, so clearing TitleTextColor keeps whatever colour was
            // last applied.
            if (!(bindableObject is LabeledEntry labeledEntry) || labeledEntry.TitleTextColor == null)
            {
                return;
            }
            labeledEntry.FormTitleLabel.TextColor = (Color)labeledEntry.TitleTextColor;
        }
    }
}
