/*
 * Shows one rule row: a device name label, a single entry shared by three kinds of value (a short
 * throttle with a percent suffix, a decimal mL/gal dose, or a BACnet text value with its own
 * suffix), and optional checkmark and override labels. Each bindable property's change callback
 * pushes its value into the matching child control, and the value callbacks only write the entry
 * text while their own visibility flag is set. Turning a visibility flag on reconfigures the
 * entry's suffix, width and text from the current value, so the flag set on last decides what the
 * entry shows. User edits flow back the other way: a Text change on the entry is parsed into
 * whichever visible property accepts it, and the TwoWay defaults carry that to the bound item.
 * DeviceWithThrottleViewCell wraps the view and binds every property to its item.
 */
using System.ComponentModel;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
	/// <summary>
	/// A horizontal layout with a device name and an entry view, used for throttle, mL/gal or BACnet value input.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeviceWithThrottleView : ContentView
	{
		/// <summary>
		/// The name of the device, displayed in the left-hand side label.
		/// </summary>
		public string DeviceName
		{
			get => (string) GetValue(DeviceNameProperty);
			set => SetValue(DeviceNameProperty, value);
		}
		
		/// <summary>
		/// The throttle, displayed in an ThrottleEntryView
		/// </summary>
		public short? Throttle
		{
			// Null means no throttle; the change callback shows it as empty text.
			get => (short?) GetValue(ThrottleProperty);
			set => SetValue(ThrottleProperty, value);
		}

		/// <summary>
		/// Is the throttle value visible?
		/// </summary>
		public bool ThrottleIsVisible
		{
			get => (bool) GetValue(ThrottleIsVisibleProperty);
			set => SetValue(ThrottleIsVisibleProperty, value);
		}
		
		/// <summary>
		/// The ml/gallon, displayed in a ThrottleEntryView
		/// </summary>
		public decimal? MillilitersPerGallon
		{
			get => (decimal?) GetValue(MillilitersPerGallonProperty);
			set => SetValue(MillilitersPerGallonProperty, value);
		}
		
		/// <summary>
		/// Is the ml/gallon value visible?
		/// </summary>
		public bool MillilitersPerGallonIsVisible
		{
			get => (bool) GetValue(MillilitersPerGallonIsVisibleProperty);
			set => SetValue(MillilitersPerGallonIsVisibleProperty, value);
		}
		
		/// <summary>
		/// The BACnet value, displayed in an ThrottleEntryView.
		/// </summary>
		public string BacnetValue
		{
			get => (string) GetValue(BacnetValueProperty);
			set => SetValue(BacnetValueProperty, value);
		}

		/// <summary>
		/// The BACnet value suffix, displayed after the BACnet value in the ThrottleEntryView.
		/// </summary>
		public string BacnetValueSuffix
		{
			get => (string) GetValue(BacnetValueSuffixProperty);
			set => SetValue(BacnetValueSuffixProperty, value);
		}
		
		/// <summary>
		/// Is the BACnet value visible?
		/// </summary>
		public bool BacnetValueIsVisible
		{
			get => (bool) GetValue(BacnetValueIsVisibleProperty);
			set => SetValue(BacnetValueIsVisibleProperty, value);
		}
		
		/// <summary>
		/// Is the checkmark visible?
		/// </summary>
		public bool CheckmarkIsVisible
		{
			get => (bool) GetValue(CheckmarkIsVisibleProperty);
			set => SetValue(CheckmarkIsVisibleProperty, value);
		}
		
		/// <summary>
		/// Is the override label visible?
		/// </summary>
		public bool OverrideIsVisible
		{
			get => (bool) GetValue(OverrideIsVisibleProperty);
			set => SetValue(OverrideIsVisibleProperty, value);
		}
		
		/// <summary>
		/// DeviceName uses the default one-way mode, so it is display only; its callback copies the
		/// value straight into DeviceLabel.
		/// </summary>
		public static BindableProperty DeviceNameProperty = BindableProperty.Create(nameof(DeviceName), typeof(string),
			typeof(DeviceWithThrottleView), propertyChanged: onDeviceNameChanged);

		/// <summary>
		/// TwoWay by default, so a value parsed from the user's text in
		/// throttleEntryView_OnPropertyChanged is written back to the bound source.
		/// </summary>
		public static BindableProperty ThrottleProperty = BindableProperty.Create(nameof(Throttle), typeof(short?),
			typeof(DeviceWithThrottleView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: onThrottleChanged);

		/// <summary>
		/// The bool flags default to false, which matches the hidden entry and labels declared in
		/// the XAML, so nothing needs to run until a flag actually changes.
		/// </summary>
		public static BindableProperty ThrottleIsVisibleProperty = BindableProperty.Create(nameof(ThrottleIsVisible),
			typeof(bool), typeof(DeviceWithThrottleView), false, BindingMode.TwoWay, propertyChanged: onThrottleIsVisibleChanged);

		public static BindableProperty MillilitersPerGallonProperty = BindableProperty.Create(nameof(MillilitersPerGallon),
			typeof(decimal?), typeof(DeviceWithThrottleView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: onMillilitersPerGallonChanged);

		public static BindableProperty MillilitersPerGallonIsVisibleProperty = BindableProperty.Create(nameof(MillilitersPerGallonIsVisible),
			typeof(bool), typeof(DeviceWithThrottleView), false, BindingMode.TwoWay, propertyChanged: onMillilitersPerGallonIsVisibleChanged);

		public static BindableProperty BacnetValueProperty = BindableProperty.Create(nameof(BacnetValue),
			typeof(string), typeof(DeviceWithThrottleView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: onBacnetValueChanged);

		public static BindableProperty BacnetValueSuffixProperty = BindableProperty.Create(nameof(BacnetValueSuffix),
			typeof(string), typeof(DeviceWithThrottleView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: onBacnetValueSuffixChanged);

		public static BindableProperty BacnetValueIsVisibleProperty = BindableProperty.Create(nameof(BacnetValueIsVisible),
			typeof(bool), typeof(DeviceWithThrottleView), false, BindingMode.TwoWay, propertyChanged: onBacnetValueIsVisibleChanged);

		public static BindableProperty CheckmarkIsVisibleProperty = BindableProperty.Create(nameof(CheckmarkIsVisible),
			typeof(bool), typeof(DeviceWithThrottleView), false, BindingMode.TwoWay, propertyChanged: onCheckmarkIsVisibleChanged);

		public static BindableProperty OverrideIsVisibleProperty = BindableProperty.Create(nameof(OverrideIsVisible),
			typeof(bool), typeof(DeviceWithThrottleView), false, BindingMode.TwoWay, propertyChanged: onOverrideIsVisibleChanged);

		public DeviceWithThrottleView()
		{
			// Creates the named children (DeviceLabel, ThrottleEntryView, CheckmarkLabel,
			// OverrideLabel) that every change callback writes to, so it must run before the entry
			// is configured on the next line.
			InitializeComponent();
			ThrottleEntryView.SetEntryAsContent();
		}

		/// <summary>
		/// Shared by the three init methods' pattern: each one sets suffix, width and text
		/// together, so the entry is fully switched over to one value kind in a single step.
		/// </summary>
		private static void initBacnetValue(DeviceWithThrottleView deviceWithThrottleView)
		{
			deviceWithThrottleView.ThrottleEntryView.Suffix = deviceWithThrottleView.BacnetValueSuffix;
			// The BACnet and mL/gal entries are given 100 units of width, the throttle entry 60.
			deviceWithThrottleView.ThrottleEntryView.WidthRequest = 100;
			deviceWithThrottleView.ThrottleEntryView.Text = deviceWithThrottleView.BacnetValue;
		}
		
		private static void initMillilitersPerGallon(DeviceWithThrottleView deviceWithThrottleView)
		{
			deviceWithThrottleView.ThrottleEntryView.Suffix = " mL/gal";
			deviceWithThrottleView.ThrottleEntryView.WidthRequest = 100;
			// A null dose becomes an empty string here, since Nullable ToString returns empty when
			// there is no value.
			deviceWithThrottleView.ThrottleEntryView.Text = deviceWithThrottleView.MillilitersPerGallon.ToString();
		}
		
		private static void initThrottle(DeviceWithThrottleView deviceWithThrottleView)
		{
			deviceWithThrottleView.ThrottleEntryView.Suffix = "%";
			deviceWithThrottleView.ThrottleEntryView.WidthRequest = 60;
			// Reads the property's current value, so a Throttle that arrived while the entry was
			// hidden, and was skipped by onThrottleChanged, still appears once the flag turns on.
			deviceWithThrottleView.ThrottleEntryView.Text = deviceWithThrottleView.Throttle.ToString();
		}
		
		private static void onBacnetValueChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			// While the BACnet flag is off the new value is stored but not shown; initBacnetValue
			// picks it up when the flag is set.
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView) || !deviceWithThrottleView.BacnetValueIsVisible)
				return;
			
			deviceWithThrottleView.ThrottleEntryView.Text = (string) newValue;
		}
		
		private static void onBacnetValueSuffixChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			// Unlike the value handlers, there is no visibility check, so the new suffix is
			// written whichever value the entry is currently showing.
			deviceWithThrottleView.ThrottleEntryView.Suffix = (string) newValue;
		}
		
		private static void onBacnetValueIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			var bacnetValueIsVisible = (bool) newValue;
			// The entry is shown when this flag, ThrottleIsVisible or MillilitersPerGallonIsVisible is set;
			// turning the flag off leaves the entry's suffix, width and text as they were.
			deviceWithThrottleView.ThrottleEntryView.EntryIsVisible = bacnetValueIsVisible || deviceWithThrottleView.ThrottleIsVisible || deviceWithThrottleView.MillilitersPerGallonIsVisible;
			if (bacnetValueIsVisible)
				initBacnetValue(deviceWithThrottleView);
		}
		
		private static void onDeviceNameChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			deviceWithThrottleView.DeviceLabel.Text = (string) newValue;
		}
		
		private static void onMillilitersPerGallonChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView) || !deviceWithThrottleView.MillilitersPerGallonIsVisible)
				return;
			
			// Example: a new value of 2.5 shows as "2.5"; null clears the text.
			deviceWithThrottleView.ThrottleEntryView.Text = ((decimal?) newValue)?.ToString();
		}
		
		private static void onMillilitersPerGallonIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			var millilitersPerGallonIsVisible = (bool) newValue;
			// Example: with the throttle shown as "50%", setting this flag true keeps the entry
			// visible and initMillilitersPerGallon replaces the suffix with " mL/gal", the width
			// with 100 and the text with the dose.
			deviceWithThrottleView.ThrottleEntryView.EntryIsVisible = millilitersPerGallonIsVisible || deviceWithThrottleView.ThrottleIsVisible || deviceWithThrottleView.BacnetValueIsVisible;
			if (millilitersPerGallonIsVisible)
				initMillilitersPerGallon(deviceWithThrottleView);
		}
		
		private static void onThrottleChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			// Skips the update while the throttle is hidden, so another value kind sharing the
			// entry is not overwritten.
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView) || !deviceWithThrottleView.ThrottleIsVisible)
				return;
			
			deviceWithThrottleView.ThrottleEntryView.Text = ((short?) newValue)?.ToString();
		}
		
		private static void onThrottleIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			var throttleIsVisible = (bool) newValue;
			// Visibility here combines with MillilitersPerGallonIsVisible and BacnetValueIsVisible.
			deviceWithThrottleView.ThrottleEntryView.EntryIsVisible = throttleIsVisible || deviceWithThrottleView.MillilitersPerGallonIsVisible || deviceWithThrottleView.BacnetValueIsVisible;
			if (throttleIsVisible)
				initThrottle(deviceWithThrottleView);
		}
		
		private static void onCheckmarkIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			// The checkmark and override labels are independent of the entry and simply follow
			// their flags.
			deviceWithThrottleView.CheckmarkLabel.IsVisible = (bool) newValue;
		}
		
		private static void onOverrideIsVisibleChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if(!(bindableObject is DeviceWithThrottleView deviceWithThrottleView))
				return;

			deviceWithThrottleView.OverrideLabel.IsVisible = (bool) newValue;
		}
		
		/// <summary>
		/// Runs for every property change raised by the entry, including Text writes made by the
		/// change callbacks above as well as user typing.
		/// </summary>
		private void throttleEntryView_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// we're only interested in when the Text property changes in this view, which is when the user inputs a value
			// into it.  this widget can be seen when any of the values are visible - so we need to update the corresponding
			// bound properties when this changes.
			if (e.PropertyName != "Text")
				return;

			// Throttle is tried first; text that is not a whole number within the short range,
			// such as "12.5" or "40000", fails here and falls through to the next check.
			if (ThrottleIsVisible && short.TryParse(ThrottleEntryView.Text, out var throttle))
			{
				Throttle = throttle;
				return;
			}
			
			// Example: with both throttle and dose visible, "12.5" fails the short parse and sets
			// MillilitersPerGallon to 12.5; text that fails every parse while only numeric kinds
			// are visible leaves the properties unchanged.
			if (MillilitersPerGallonIsVisible && decimal.TryParse(ThrottleEntryView.Text, out var millilitersPerGallon))
			{
				MillilitersPerGallon = millilitersPerGallon;
				return;
			}

			// The BACnet value takes the raw text with no parsing, so any input, including an
			// empty entry, is written back.
			if(BacnetValueIsVisible)
				BacnetValue = ThrottleEntryView.Text;
		}
	}

	/// <summary>
	/// A view cell containing a DeviceWithThrottleView that can be used to populate a TableView.
	/// </summary>
	class DeviceWithThrottleViewCell : ViewCell
	{
		/// <summary>
		/// Builds the row in code so it can be used as a TableView cell; the properties use the
		/// cell's binding context, inherited by the view it hosts.
		/// </summary>
		public DeviceWithThrottleViewCell()
		{
			var deviceWithThrottleView = new DeviceWithThrottleView();
			// Binds the device name to the binding context object itself, formatted through "{0}",
			// so the label shows that object's string form.
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.DeviceNameProperty, ".", stringFormat: "{0}");
			// These paths go through the context's Item member; with the TwoWay defaults declared
			// on the properties, user edits are written back to the same Item members.
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.ThrottleProperty, "Item.Throttle");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.ThrottleIsVisibleProperty, "Item.ThrottleIsVisible");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.MillilitersPerGallonProperty, "Item.MillilitersPerGallon");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.MillilitersPerGallonIsVisibleProperty, "Item.MillilitersPerGallonIsVisible");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.BacnetValueProperty, "Item.BacnetValue");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.BacnetValueSuffixProperty, "Item.BacnetValueSuffix");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.BacnetValueIsVisibleProperty, "Item.BacnetValueIsVisible");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.CheckmarkIsVisibleProperty, "Item.CheckmarkIsVisible");
			deviceWithThrottleView.SetBinding(DeviceWithThrottleView.OverrideIsVisibleProperty, "Item.OverrideIsVisible");

			// Setting View hosts the row in the cell.
			View = deviceWithThrottleView;
		}
	}
}
