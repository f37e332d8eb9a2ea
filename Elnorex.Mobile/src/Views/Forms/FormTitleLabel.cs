/*
 * The title at the start of a form row, in the form title style; the width keeps the values of a
 * form in one column.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class FormTitleLabel : Label
    {
        public FormTitleLabel()
        {
            Style = Styles.FormTitleLabelStyle;
            VerticalOptions = LayoutOptions.Center;
        }

        public FormTitleLabel(int widthRequest) : this()
        {
            WidthRequest = widthRequest;
        }
    }
}
