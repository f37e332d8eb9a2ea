/*
 * The app's page after login: the controller list in the flyout and, as the detail, the home tabs
 * in a navigation page (the Cameras tab only for a customer with cameras).
 */
using Elnorex.Mobile.Areas.ControllerList.Views;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Pages
{
    public class RootPage : FlyoutPage
    {
        public RootPage()
        {
            Flyout = new ControllersPage();
            Detail = new NavigationPage(new HomeTabbedPage(!App.ApplicationService.HasCameras));
        }
    }
}
