/*
 * Wraps a single DoneEntry so that a bindable Text value is shown with Suffix appended while the
 * entry is unfocused, and without it while focused. The static property-changed callbacks pass
 * each bindable setting on to the inner entry. The entry's TextChanged, Focused and Completed
 * events flow back into Text, the focus flag and CompletedCommand. Text and the entry's text are
 * kept in step in both directions through updateEntryText and entry_OnTextChanged, and the
 * _suffixIsUpdating flag breaks one round of that loop. The entry is built in the constructor but
 * only appears once AddEntryToStackLayout or SetEntryAsContent places it.
 */
using Elnorex.Mobile.Views.Controls;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class EntryWithSuffixView : ContentView
    {
        /// <summary>
        /// Two-way by default, so edits written back by entry_OnTextChanged reach the bound source.
        /// Every change, from either side, runs updateEntryText again.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(EntryWithSuffixView),
            null,
            BindingMode.TwoWay,
            propertyChanged: onTextChanged);
        
        /// <summary>
        /// A change rewrites the entry's text at once as Text plus the new suffix, whether or not
        /// the entry is focused.
        /// </summary>
        public static BindableProperty SuffixProperty = BindableProperty.Create(
            "Suffix",
            typeof(string),
            typeof(EntryWithSuffixView),
            null,
            BindingMode.TwoWay,
            propertyChanged: onSuffixChanged);

        public static BindableProperty KeyboardProperty = BindableProperty.Create(
            "Keyboard",
            typeof(Keyboard),
            typeof(EntryWithSuffixView),
            null,
            BindingMode.OneWay,
            propertyChanged: onKeyboardChanged);
        
        public static BindableProperty HasBorderProperty = BindableProperty.Create(
            "HasBorder",
            typeof(bool),
            typeof(EntryWithSuffixView),
            false,
            BindingMode.OneWay,
            propertyChanged: onHasBorderChanged);
        
        public static BindableProperty HelpersDisabledProperty = BindableProperty.Create(
            "HelpersDisabled",
            typeof(bool),
            typeof(EntryWithSuffixView),
            false,
            BindingMode.OneWay,
            propertyChanged: onHelpersDisabledChanged);
        
        public static BindableProperty CompletedCommandProperty = BindableProperty.Create(
            "CompletedCommand",
            typeof(ICommand),
            typeof(EntryWithSuffixView),
            null,
            BindingMode.OneWay);
        
        /// <summary>
        /// Defaults to true, and the constructor copies that onto the entry because the change
        /// callback does not fire for the default value.
        /// </summary>
        public static BindableProperty EntryIsVisibleProperty = BindableProperty.Create(
            "EntryIsVisible",
            typeof(bool),
            typeof(EntryWithSuffixView),
            true,
            BindingMode.OneWay,
            propertyChanged: onEntryIsVisibleChanged);
        
        /// <summary>
        /// When true, the entry is also disabled, and updateEntryFocus drops any focus it gets.
        /// </summary>
        public static BindableProperty IsReadOnlyProperty = BindableProperty.Create(
            "IsReadOnly", 
            typeof(bool), 
            typeof(EntryWithSuffixView),
            false,
            BindingMode.OneWay, 
            propertyChanged: onIsReadOnlyChanged);
        
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        
        public string Suffix
        {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }
        
        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }
        
        public bool HelpersDisabled
        {
            get { return (bool)GetValue(HelpersDisabledProperty); }
            set { SetValue(HelpersDisabledProperty, value); }
        }
        
        public bool EntryIsVisible
        {
            get { return (bool)GetValue(EntryIsVisibleProperty); }
            set { SetValue(EntryIsVisibleProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        
        /// <summary>
        /// Ignores its parameter and only focuses the inner entry, so a bound gesture or button can
        /// move focus into the field.
        /// </summary>
        public Command TappedCommand { get; }

        public ICommand CompletedCommand
        {
            get { return (ICommand)GetValue(CompletedCommandProperty); }
            set { SetValue(CompletedCommandProperty, value); }
        }
        
        /// <summary>
        /// The single inner editor. It is not in the visual tree until AddEntryToStackLayout or
        /// SetEntryAsContent places it.
        /// </summary>
        private readonly DoneEntry _entry;
        /// <summary>
        /// Decides whether updateEntryText shows the suffix. Only updateEntryFocus sets it.
        /// </summary>
        private bool _entryIsFocused;
        /// <summary>
        /// Set by onSuffixChanged so that the next TextChanged event is skipped once and the
        /// suffixed text is not parsed back into Text.
        /// </summary>
        private bool _suffixIsUpdating;

        public EntryWithSuffixView()
        {
            _entry = new DoneEntry()
            {
                FontSize = Styles.FormItemFontSize,
                TextColor = Styles.TextColor,
                HasBorder = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            
            // The Focused and Unfocused events are handled, with IsFocused passed through. The
            // suffix comes back on Completed or when focus is lost.
            _entry.Focused += (sender, args) => updateEntryFocus(args.IsFocused);
            _entry.Unfocused += (sender, args) => updateEntryFocus(args.IsFocused);
            _entry.TextChanged += entry_OnTextChanged;
            _entry.Completed += entry_OnCompleted;
            _entry.IsVisible = EntryIsVisible;

            TappedCommand = new Command(o =>
            {
                _entry.Focus();
            });
        }

        public void FocusInternalEntry()
        {
            _entry.Focus();
        }
        
        /// <summary>
        /// Adds the entry only when Content is already a ListItemStackLayout; otherwise the call
        /// does nothing.
        /// </summary>
        protected void AddEntryToStackLayout()
        {
            (Content as ListItemStackLayout)?.Children.Add(_entry);
        }
        
        public void SetEntryAsContent()
        {
            Content = _entry;
        }
        
        /// <summary>
        /// Shows the suffix again before running CompletedCommand, which may be unset and always
        /// receives a null parameter.
        /// </summary>
        private void entry_OnCompleted(object sender, EventArgs eventArgs)
        {
            updateEntryFocus(false);
            CompletedCommand?.Execute(null);
        }

        private void entry_OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // The first event after a suffix change only clears the flag and leaves Text as it is.
            if (_suffixIsUpdating)
            {
                _suffixIsUpdating = false;
                return;
            }
            
            // Removes every occurrence of Suffix from the entry text, so "5 kg" with suffix " kg"
            // gives Text "5", and null entry text gives null. Setting Text fires onTextChanged and
            // so runs updateEntryText again.
            Text = string.IsNullOrEmpty(Suffix) ? _entry.Text : _entry.Text?.Replace(Suffix ?? "", string.Empty);
        }
        
        private static void onEntryIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var entryWithSuffixView = bindableObject as EntryWithSuffixView;
            
            if (entryWithSuffixView == null)
            {
                return;
            }

            entryWithSuffixView._entry.IsVisible = (bool) newValue;
        }

        private static void onHasBorderChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var entryWithSuffixView = bindableObject as EntryWithSuffixView;
            
            if (entryWithSuffixView == null)
            {
                return;
            }

            entryWithSuffixView._entry.HasBorder = (bool) newValue;
        }

        private static void onHelpersDisabledChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var entryWithSuffixView = bindableObject as EntryWithSuffixView;
            
            if (entryWithSuffixView == null)
            {
                return;
            }

            entryWithSuffixView._entry.HelpersDisabled = (bool) newValue;
        }
        
        private static void onKeyboardChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var entryWithSuffixView = bindableObject as EntryWithSuffixView;
            
            if (entryWithSuffixView == null)
            {
                return;
            }

            entryWithSuffixView._entry.Keyboard = (Keyboard) newValue;
        }

        private static void onSuffixChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var entryWithSuffixView = bindableObject as EntryWithSuffixView;

            if (entryWithSuffixView == null)
            {
                return;
            }

            entryWithSuffixView._suffixIsUpdating = true;
            // For example, Text "5" and a new suffix " kg" give the entry "5 kg".
            entryWithSuffixView._entry.Text = string.Format("{0}{1}", entryWithSuffixView.Text, newValue);
        }

        private static void onTextChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as EntryWithSuffixView)?.updateEntryText();
        }
        
        private static void onIsReadOnlyChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var entryWithSuffixView = bindableObject as EntryWithSuffixView;
            
            if (entryWithSuffixView == null)
            {
                return;
            }

            var isReadOnly = (bool) newValue;

            // Both flags are set so that the entry neither edits nor takes input while read-only.
            entryWithSuffixView._entry.IsReadOnly = isReadOnly;
            entryWithSuffixView._entry.IsEnabled = !isReadOnly;
        }
        
        private void updateEntryFocus(bool entryIsFocused)
        {
            // A read-only entry is unfocused at once and the focus flag is left as it was, so the
            // shown text keeps its suffix.
            if (entryIsFocused && IsReadOnly)
            {
                _entry.Unfocus();
                return;
            }
            
            _entryIsFocused = entryIsFocused;
            updateEntryText();
        }
        
        private void updateEntryText()
        {
            // When focused or without a suffix, the entry shows Text alone. Otherwise it shows
            // Text plus Suffix, so "5" and " kg" become "5 kg".
            var newText = _entryIsFocused || string.IsNullOrEmpty(Suffix) ? Text : Text + Suffix;

            // An entry holding the new text plus one trailing '.' or ',' is left alone. For
            // example, entry "12." with Text "12" keeps the separator the user just typed instead
            // of deleting it.
            if (_entry.Text == newText + "." || _entry.Text == newText + ",")
            {
                return;
            }

            // Writing only on a real difference avoids another TextChanged event, which would feed
            // back into Text through entry_OnTextChanged.
            if (_entry.Text != newText)
            {
                _entry.Text = newText;
            }
        }
    }
}
