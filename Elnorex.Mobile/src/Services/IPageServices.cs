using Xamarin.Forms;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// Additional services to extend the base Page that provide a navigation object and an alert handler.
    /// </summary>
    public interface IPageServices
    {
        INavigation Navigation { get; }
        IAlertHandler AlertHandler { get; }
    }
}
