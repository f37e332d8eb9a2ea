/*
 * The web portal's wizard for adding an integration (a third-party service or device) to the
 * selected controller or room; it works as the add-hardware wizard does.
 */
namespace Elnorex.Mobile.Areas.Settings.Views
{
    public class AddIntegrationView : AddHardwareView
    {
        public AddIntegrationView() : base("settings/add-integration", "add-integration")
        {
        }
    }
}
