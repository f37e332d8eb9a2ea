/*
 * A label that draws its text (a glyph code) in the icon font.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class FontAwesomeLabel : Label
    {
        public FontAwesomeLabel()
        {
            FontFamily = Styles.FontAwesome;
            VerticalTextAlignment = TextAlignment.Center;
        }
    }
}
