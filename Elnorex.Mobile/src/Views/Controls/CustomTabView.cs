/*
 * The content of one tab of the home page. The home page calls OnAppearing / OnDisappearing when
 * the tab is selected / left and OnBackButtonPressed on back, and shows the tab's ToolbarItems in
 * its own toolbar while the tab is selected; they take the tab's binding context. IsAppearing
 * tells whether the tab is on screen. The tab's page settings (On<iOS>().SetUseSafeArea) are
 * handed to the page that shows the tab when it appears.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Elnorex.Mobile.Views.Controls
{
    public class CustomTabView : ContentView
    {
        private readonly Page _pageConfiguration = new ContentPage();

        public IList<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform
            => _pageConfiguration.On<T>();

        public bool IsAppearing { get; private set; }

        public virtual void OnAppearing()
        {
            IsAppearing = true;
            foreach (var item in ToolbarItems)
                item.BindingContext = BindingContext;

            var hostPage = getHostPage();
            if (hostPage != null)
                iOSPage.SetUseSafeArea(hostPage, iOSPage.GetUseSafeArea(_pageConfiguration));
        }

        public virtual void OnDisappearing()
        {
            IsAppearing = false;
        }

        private Page getHostPage()
        {
            for (var element = Parent; element != null; element = element.Parent)
            {
                if (element is Page page)
                    return page;
            }

            return null;
        }

        public virtual void OnBackButtonPressed()
        {
            if (IsAppearing)
                OnDisappearing();
        }
    }
}
