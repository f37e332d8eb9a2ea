/*
 * The other part of LabeledSlider: builds the row (a slider and the label showing its value) and
 * connects them. The slider moves in steps of StepValue: its own value counts steps, and Value is
 * the slider's value times StepValue. A value with a unit of measure is formatted with the given
 * converter's units (the app's converter when none is given). The slider starts with an open range, so
 * that Minimum and Maximum may be given in either order.
 */
using System.ComponentModel;
using Elnorex.Services;
using Xamarin.Forms;
using Slider = Xamarin.Forms.Slider;

namespace Elnorex.Mobile.Views.Forms
{
	internal partial class LabeledSlider
	{
		public LabeledSlider(ISensorReadingConverter sensorReadingConverter)
		{
			_sensorReadingFormatter = new SensorReadingFormatter(sensorReadingConverter ?? App.SensorReadingConverter);

			_slider = new Slider
			{
				Maximum = double.MaxValue,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			_label = new Label
			{
				FontSize = Styles.FormItemFontSize,
				TextColor = Styles.TextColor,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.End,
				WidthRequest = 60
			};

			Initialize(new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { _slider, _label }
			});

			_slider.PropertyChanged += slider_OnPropertyChanged;
			PropertyChanged += onPropertyChanged;
		}

		private void slider_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == Slider.ValueProperty.PropertyName)
				updateValueFromSlider(sender, args);
		}
	}
}
