/*
 * One horizontal form row holding the given views in order; a tap anywhere on the row goes to the
 * given recognizer.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class FormItemStackLayout : StackLayout
    {
        public FormItemStackLayout(View[] views, TapGestureRecognizer tapGestureRecognizer = null)
        {
            Style = Styles.FormItemStyle;
            Orientation = StackOrientation.Horizontal;

            foreach (var view in views)
                Children.Add(view);

            if (tapGestureRecognizer != null)
                GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
