/*
 * Builds the list from its XAML markup, then on iOS alone turns off the automatic deselection
 * inherited from the base list view.
 */
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    public partial class ControllerGroupsListView : NoSeparatorsListView
    {
        public ControllerGroupsListView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                EnableAutoDeselect = false;
            }
        }
    }
}
