/*
 * The icon glyphs the forms and lists show beside a row: a chevron for rows that open another page,
 * a green checkmark for a chosen row, a hand for a device the rule overrides and a warning triangle.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class ArrowLabel : FontAwesomeLabel
    {
        public ArrowLabel()
        {
            Text = "\uf054"; // chevron-right
            TextColor = Styles.DarkGray;
            FontSize = Styles.FormItemFontSize;
            HorizontalOptions = LayoutOptions.End;
        }
    }

    public class CheckmarkLabel : FontAwesomeLabel
    {
        public CheckmarkLabel()
        {
            Text = "\uf00c"; // check
            TextColor = Styles.CheckmarkGreen;
            FontSize = Styles.FormItemFontSize;
            HorizontalOptions = LayoutOptions.End;
        }
    }

    public class OverrideLabel : FontAwesomeLabel
    {
        public OverrideLabel()
        {
            Text = "\uf256"; // hand
            TextColor = Styles.AccentColour;
            FontSize = Styles.FormItemFontSize;
            HorizontalOptions = LayoutOptions.End;
        }
    }

    public class WarningLabel : FontAwesomeLabel
    {
        public WarningLabel()
        {
            Text = "\uf071"; // triangle-exclamation
            TextColor = Color.DarkRed;
            FontSize = Styles.FormItemFontSize;
        }
    }
}
