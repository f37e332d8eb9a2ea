/*
 * A button whose background runs from a lighter shade of its BackgroundColor at the top to the
 * colour itself at the bottom.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class GradientButton : Button
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName != BackgroundColorProperty.PropertyName)
                return;

            var colour = BackgroundColor;
            Background = colour == Color.Default
                ? null
                : new LinearGradientBrush(
                    new GradientStopCollection
                    {
                        new GradientStop(colour.AddLuminosity(0.15), 0f),
                        new GradientStop(colour, 1f)
                    },
                    new Point(0, 0),
                    new Point(0, 1));
        }
    }
}
