/*
 * A form row with a text and a switch at its end: IsToggled follows the switch both ways.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class ToggleLabel : ContentView
    {
        /// <summary>
        /// The callback copies the text into the label. With the default null the callback never
        /// runs, so the label starts empty.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(ToggleLabel), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ToggleLabel)bindable)._label.Text = (string)newValue);

        /// <summary>
        /// The callback pushes a new value into the switch, and the Toggled handler pushes switch
        /// changes back. The loop stops because neither SetValue nor Switch raises a change when
        /// the value is unchanged.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            nameof(IsToggled), typeof(bool), typeof(ToggleLabel), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ToggleLabel)bindable)._switch.IsToggled = (bool)newValue);

        /// <summary>
        /// The default -1 is the Xamarin.Forms value for no width request, so the switch keeps its
        /// natural width until a width is set.
        /// </summary>
        public static readonly BindableProperty SwitchWidthRequestProperty = BindableProperty.Create(
            nameof(SwitchWidthRequest), typeof(double), typeof(ToggleLabel), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((ToggleLabel)bindable)._switch.WidthRequest = (double)newValue);

        private readonly Label _label;
        private readonly Switch _switch;

        public ToggleLabel()
        {
            _label = new Label
            {
                FontSize = Styles.FormItemFontSize,
                TextColor = Styles.TextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            _switch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            // A user toggle updates IsToggled, which in turn updates any two-way binding on it.
            _switch.Toggled += (sender, args) => IsToggled = args.Value;

            // No tap recognizer is passed, so only the switch itself changes the value; a tap on
            // the text does nothing.
            Content = new FormItemStackLayout(new View[] { _label, _switch });
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public double SwitchWidthRequest
        {
            get => (double)GetValue(SwitchWidthRequestProperty);
            set => SetValue(SwitchWidthRequestProperty, value);
        }
    }
}
