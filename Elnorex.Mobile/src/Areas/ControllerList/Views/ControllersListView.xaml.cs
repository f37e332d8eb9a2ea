/*
 * Builds the list view from its XAML and turns off automatic deselection only when running on iOS.
 */
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    public partial class ControllersListView : NoSeparatorsListView
    {
        public ControllersListView()
        {
            InitializeComponent();
            // Other platforms keep whatever auto-deselect setting the base class gives.
            if (Device.RuntimePlatform == "iOS")
            {
                EnableAutoDeselect = false;
            }
        }
    }
}
