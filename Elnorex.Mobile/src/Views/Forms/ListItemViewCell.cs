/*
 * A list cell that shows the bound item as text, with a checkmark that is visible only while the
 * item's IsSelected is true.
 */
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
	class ListItemViewCell : ViewCell
	{
	    public ListItemViewCell()
	    {
	        Label label = new Label
	        {
	            HorizontalOptions = LayoutOptions.StartAndExpand,
	            VerticalOptions = LayoutOptions.Center,
                FontSize = Styles.SmallLabelFontSize
	        };
	        // The path "." binds the whole item, so the text is the item formatted through "{0}".
	        label.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "{0}"));

	        CheckmarkLabel checkmark = new CheckmarkLabel();
	        // If the bound item has no IsSelected property, this binding has no effect.
	        checkmark.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

	        View = new FormItemStackLayout(new View[] {label, checkmark});
	    }
    }
}
