/*
 * Pairs a switch with the shared label layout and keeps the bindable IsToggled and the inner
 * switch in sync both ways. A tap on the control focuses the switch, and IsReadOnly both disables
 * the switch and removes that tap command.
 */
using System.ComponentModel;
using Elnorex.Mobile.Views.Forms;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
	internal class LabeledSwitch : LabeledControl
	{
		public static BindableProperty IsToggledProperty =
			BindableProperty.Create("IsToggled", typeof(bool), typeof(LabeledSwitch), false, BindingMode.TwoWay,
				null, onIsToggledChanged);

		private readonly Switch _switch;

		public LabeledSwitch() : base(new Switch
		{
			VerticalOptions = LayoutOptions.Center,
			OnColor = Styles.AccentColour
		})
		{
			// The base keeps the switch passed to it as Control, so it is read back from there.
			_switch = (Switch) Control;
			_switch.PropertyChanged += (sender, args) =>
			{
				// Copies user toggles into IsToggled so that the two-way binding sees them.
				if (args.PropertyName == "IsToggled") IsToggled = _switch.IsToggled;
			};
			TapGestureRecognizer.Command = new Command(o => { _switch.Focus(); });
			PropertyChanged += onPropertyChanged;
		}

		public bool IsToggled
		{
			get { return (bool) GetValue(IsToggledProperty); }
			set { SetValue(IsToggledProperty, value); }
		}

		private void onPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "IsReadOnly") return;
			// While read-only, the tap has no command and does nothing. Leaving read-only builds a
			// fresh focus command.
			TapGestureRecognizer.Command = IsReadOnly ? null : new Command(o => { _switch.Focus(); });
			_switch.IsEnabled = !IsReadOnly;
		}

		private static void onIsToggledChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (!(bindableObject is LabeledSwitch labeledSwitch)) return;
			// Pushes bound changes down to the switch. When the change started at the switch, the
			// value is already equal.
			labeledSwitch._switch.IsToggled = (bool) newValue;
		}
	}
}
