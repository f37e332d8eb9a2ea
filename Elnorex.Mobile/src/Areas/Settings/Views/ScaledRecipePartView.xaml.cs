/*
 * Toggle row for one ScaledRecipePartViewModel that keeps the switch and the part's
 * ExcludeFromScale flag opposite each other. A new binding context sets the switch from the flag,
 * and toggling writes the flag back. Both paths then rewrite the label text.
 */
using System;
using Elnorex.Mobile.Areas.Settings.Extensions;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.ComponentModel;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    internal class ScaledRecipePartView : ToggleLabel
    {
        public ScaledRecipePartView()
        {
            SwitchWidthRequest = 120;

            BindingContextChanged += onBindingContextChanged;
            PropertyChanged += onPropertyChanged;
        }

        private void onBindingContextChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is ScaledRecipePartViewModel viewModel))
                return;

            // If this changes IsToggled, onPropertyChanged also runs and writes the same value
            // back before the text is updated.
            IsToggled = !viewModel.ExcludeFromScale;
            updateText(viewModel);
        }
        
        private void onPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes, including the Text set by updateText, are ignored, so
            // updating the label does not loop.
            if (e.PropertyName != "IsToggled")
                return;

            if (!(BindingContext is ScaledRecipePartViewModel viewModel))
                return;

            viewModel.ExcludeFromScale = !IsToggled;
            updateText(viewModel);
        }

        private void updateText(ScaledRecipePartViewModel viewModel)
        {
            // For DeviceName "Pump", 10 mL/gal and ScaleFactor 1.5, an excluded part reads "Pump:
            // 10 mL/gal" and an included one shows the scaled value 15 after the arrow.
            if (viewModel.ExcludeFromScale)
                Text = $"{viewModel.DeviceName}: {viewModel.MillilitersPerGallon} mL/gal";
            else
                Text = $"{viewModel.DeviceName}: {viewModel.MillilitersPerGallon} -> {viewModel.MillilitersPerGallon * viewModel.ScaleFactor} mL/gal";
        }
    }
}
