/*
 * The navigation and the alert handler of one page, for view models that open pages and show
 * alerts.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Services
{
    public class PageServices : IPageServices
    {
        public PageServices(Page page)
        {
            Navigation = page.Navigation;
            AlertHandler = new AlertHandler(page);
        }

        public INavigation Navigation { get; }

        public IAlertHandler AlertHandler { get; }
    }
}
