/*
 * Builds one form row that shows status markers, a title, a value text and a trailing arrow, and
 * exposes the text, colour or visibility of each part as a bindable property. Each property's
 * change callback copies the new value straight onto the matching child view. The child views are
 * created once in the constructor and passed, together with one tap recognizer, to a
 * FormItemStackLayout that becomes the content. Setting TapCommand both wires the recognizer and
 * shows the arrow, so the arrow is visible only while a command is set.
 */
using System.Windows.Input;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    /// <summary>
    /// Every bindable property below is OneWay and stores its value on this control; the child
    /// views only receive copies pushed by the static callbacks.
    /// </summary>
    class LabeledLabel : ContentView
    {
        /// <summary>
        /// A null Title leaves the title label empty; the callback forwards null as it is.
        /// </summary>
        public static BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(LabeledLabel), null, BindingMode.OneWay, null, onTitleChanged, null, null, null);

        /// <summary>
        /// The readonly child-view fields start as null and are assigned in the constructor, so no
        /// callback can reach them before construction finishes.
        /// </summary>
        private readonly FormTitleLabel _titleLabel = null;

        /// <summary>
        /// Change callbacks fire only when the value differs from the current one, so the default
        /// Silver is never pushed here; the title label keeps its own starting colour until a
        /// different colour is set.
        /// </summary>
        public static BindableProperty TitleTextColorProperty =
            BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(LabeledLabel), Color.Silver, BindingMode.OneWay, null, onTitleTextColorChanged, null, null, null);

        /// <summary>
        /// The default of 100 matches the width passed to FormTitleLabel in the constructor, so the
        /// title width is consistent even though the callback never runs for the default.
        /// </summary>
        public static BindableProperty TitleWidthRequestProperty =
            BindableProperty.Create(nameof(TitleWidthRequest), typeof(int), typeof(LabeledLabel), 100, BindingMode.OneWay, null, onTitleWidthRequestChanged, null, null, null);

        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LabeledLabel), null, BindingMode.OneWay, null, onTextChanged, null, null, null);

        private readonly Xamarin.Forms.Label _label = null;

        /// <summary>
        /// The value label reads this default once in the constructor, because the callback does
        /// not run for an unchanged default.
        /// </summary>
        public static BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(LabeledLabel), Color.Silver, BindingMode.OneWay, null, onTextColorChanged, null, null, null);

        /// <summary>
        /// The three marker flags are independent; setting several of them to true shows each of
        /// those markers together.
        /// </summary>
        public static BindableProperty CheckmarkIsVisibleProperty =
            BindableProperty.Create(nameof(CheckmarkIsVisible), typeof(bool), typeof(LabeledLabel), false, BindingMode.OneWay, null, onCheckmarkIsVisibleChanged, null, null, null);

        private readonly Controls.CheckmarkLabel _checkmarkLabel = null;

        public static BindableProperty WarningIsVisibleProperty =
            BindableProperty.Create(nameof(WarningIsVisible), typeof(bool), typeof(LabeledLabel), false, BindingMode.OneWay, null, onWarningIsVisibleChanged, null, null, null);

        private readonly Controls.WarningLabel _warningLabel = null;

        public static BindableProperty ActivityIndicatorIsVisibleProperty =
            BindableProperty.Create(nameof(ActivityIndicatorIsVisible), typeof(bool), typeof(LabeledLabel), false, BindingMode.OneWay, null, onActivityIndicatorIsVisibleChanged, null, null, null);

        private readonly ActivityIndicator _activityIndicator = null;

        /// <summary>
        /// Hidden by default; only onTapCommandChanged changes its visibility.
        /// </summary>
        private readonly Controls.ArrowLabel _arrowLabel = new Controls.ArrowLabel
        {
            IsVisible = false
        };

        /// <summary>
        /// A null command hides the arrow and leaves the recognizer without a command, so a tap has
        /// nothing to run.
        /// </summary>
        public static BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(LabeledLabel), null, BindingMode.OneWay, null, onTapCommandChanged, null, null, null);

        /// <summary>
        /// One recognizer for the whole row; its Command is swapped rather than the recognizer
        /// being replaced.
        /// </summary>
        private readonly TapGestureRecognizer _tapGestureRecognizer = new TapGestureRecognizer();

        public LabeledLabel()
        {
            _warningLabel = new WarningLabel
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0)
            };
            _checkmarkLabel = new CheckmarkLabel
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0),
            };
            // IsRunning stays true all the time, so showing or hiding the spinner depends only on
            // IsVisible.
            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5),
            };
            // The 100 mirrors the TitleWidthRequest default.
            _titleLabel = new FormTitleLabel(100);
            // FillAndExpand lets the value text take the width left after the markers and the
            // title.
            _label = new Xamarin.Forms.Label
            {
                TextColor = TextColor,
                FontSize = Styles.FormItemFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The order of this array is the order in which the parts are handed to the layout:
            // markers first, then title, value and arrow.
            Content = new FormItemStackLayout(new View[] { _warningLabel, _checkmarkLabel, _activityIndicator, _titleLabel, _label, _arrowLabel }, _tapGestureRecognizer);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The `as` cast with `?.` makes the callback do nothing when the bindable is not a
        /// LabeledLabel; the other callbacks follow the same pattern.
        /// </summary>
        static void onTitleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._titleLabel.SetValue(Xamarin.Forms.Label.TextProperty, newValue);
        }

        public Color TitleTextColor
        {
            get { return (Color)GetValue(TitleTextColorProperty); }
            set { SetValue(TitleTextColorProperty, value); }
        }

        static void onTitleTextColorChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._titleLabel.SetValue(Xamarin.Forms.Label.TextColorProperty, newValue);
        }

        public int TitleWidthRequest
        {
            get { return (int)GetValue(TitleWidthRequestProperty); }
            set { SetValue(TitleWidthRequestProperty, value); }
        }

        static void onTitleWidthRequestChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (bindableObject is LabeledLabel labeledLabel)
            {
                // The int is widened to the double WidthRequest; for example, 120 becomes 120.0.
                labeledLabel._titleLabel.WidthRequest = (int)newValue;
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static void onTextChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._label.SetValue(Xamarin.Forms.Label.TextProperty, newValue);
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        static void onTextColorChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._label.SetValue(Xamarin.Forms.Label.TextColorProperty, newValue);
        }

        public bool CheckmarkIsVisible
        {
            get { return (bool)GetValue(CheckmarkIsVisibleProperty); }
            set { SetValue(CheckmarkIsVisibleProperty, value); }
        }

        static void onCheckmarkIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._checkmarkLabel.SetValue(VisualElement.IsVisibleProperty, newValue);
        }

        public bool WarningIsVisible
        {
            get { return (bool)GetValue(WarningIsVisibleProperty); }
            set { SetValue(WarningIsVisibleProperty, value); }
        }

        static void onWarningIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._warningLabel.SetValue(VisualElement.IsVisibleProperty, newValue);
        }

        public bool ActivityIndicatorIsVisible
        {
            get { return (bool)GetValue(ActivityIndicatorIsVisibleProperty); }
            set { SetValue(ActivityIndicatorIsVisibleProperty, value); }
        }

        static void onActivityIndicatorIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as LabeledLabel)?._activityIndicator.SetValue(VisualElement.IsVisibleProperty, newValue);
        }

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        /// <summary>
        /// Runs on every change of TapCommand, including a change back to null.
        /// </summary>
        static void onTapCommandChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (bindableObject is LabeledLabel labeledLabel)
            {
                labeledLabel._tapGestureRecognizer.Command = (ICommand)newValue;
                // The arrow tracks whether a command is present: setting any command shows it, and
                // null hides it.
                labeledLabel._arrowLabel.SetValue(VisualElement.IsVisibleProperty, newValue != null);
            }
        }
    }
}
