// Stands in for Xamarin.CommunityToolkit.Extensions: VisualElementExtension.DisplayToastAsync and
// NavigationExtensions.ShowPopupAsync. There is no screen: a toast is written to the console and lasts its
// duration; a shown popup is written to the console and its task ends with the value passed to Dismiss.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        public static Task DisplayToastAsync(this VisualElement visualElement, string message, int durationMilliseconds = 3000)
        {
            Console.WriteLine($"Toast: {message}");
            return Task.Delay(durationMilliseconds);
        }
    }

    public static class NavigationExtensions
    {
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            Console.WriteLine($"Popup: {popup.GetType().Name}");
            return popup.Result;
        }
    }
}
