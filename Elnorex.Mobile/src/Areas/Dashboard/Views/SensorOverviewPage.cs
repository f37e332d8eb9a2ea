/*
 * Builds a page with a swipeable carousel of per-reading charts and a row of indicator dots
 * beneath it. Both are bound to the same SensorChartsViewModel list and current item, so swiping
 * and the dots stay in step. The view model is created once per page from the given reading view
 * and updater and from app-wide services. While the page is visible it raises the updater's
 * enabled counter, starts live updates and loads historical charts. On disappearing it lowers the
 * counter and stops updates, so the two lifecycle overrides must stay paired.
 */
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Services;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    class SensorOverviewPage : ContentPage
    {
        private readonly SensorChartsViewModel _sensorChartsViewModel;
        
        public SensorOverviewPage(SensorReadingView sensorReadingView, ISensorReadingsUpdater sensorReadingsUpdater)
        {
            // The same App.SensorReadingConverter goes both into this formatter and directly into
            // the view model.
            var sensorReadingFormatter = new SensorReadingFormatter(App.SensorReadingConverter);
            _sensorChartsViewModel = new SensorChartsViewModel(
                sensorReadingView, 
                Styles.ShortTimePattern, 
                Styles.LongTimePattern,
                sensorReadingsUpdater, 
                App.CloudApiClient,
                sensorReadingFormatter,
                App.SensorReadingConverter);
            Title = sensorReadingView.Name;
            Style = Styles.ContentPageStyle;
            
            var pagerIndicatorDots = new PagerIndicatorDots
            {
                DotSize = 5,
                DotColor = Color.Gray,
                BindingContext = _sensorChartsViewModel
            };
            // nameof on the instance member yields just the property name, for example
            // "SensorReadingChartViewModels". The binding resolves against the BindingContext set
            // above.
            pagerIndicatorDots.SetBinding(PagerIndicatorDots.ItemsSourceProperty, nameof(_sensorChartsViewModel.SensorReadingChartViewModels));
            pagerIndicatorDots.SetBinding(PagerIndicatorDots.SelectedItemProperty, nameof(_sensorChartsViewModel.CurrentSensorReadingChartViewModel));
            
            // This white strip holds only the dots and sits below the carousel.
            var stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = Styles.ThinPadding,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {pagerIndicatorDots}
            };
            
            var carouselLayout = new CarouselLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IndicatorStyle = CarouselLayout.IndicatorStyleEnum.Dots,
                ItemTemplate = new DataTemplate(typeof(SensorReadingChartContentView)),
                BindingContext = _sensorChartsViewModel
            };
            carouselLayout.SetBinding(CarouselLayout.ItemsSourceProperty, nameof(_sensorChartsViewModel.SensorReadingChartViewModels));
            // SelectedItem is bound to the same property as the dots' SelectedItem, which is what
            // keeps the carousel and the indicator showing the same chart.
            carouselLayout.SetBinding(CarouselLayout.SelectedItemProperty, nameof(_sensorChartsViewModel.CurrentSensorReadingChartViewModel));
            
            var layout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    carouselLayout,
                    stackLayout
                }
            };

            Content = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The counter is raised before updates start and is lowered in OnDisappearing. Every
            // appearance must be matched by one disappearance, or the count drifts.
            _sensorChartsViewModel.SensorReadingsUpdater.IncrementEnabledCounter();
            _sensorChartsViewModel.StartSensorReadingUpdates();
            // Loading is queued on the main thread, so OnAppearing returns without waiting for the
            // historical data.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _sensorChartsViewModel.LoadHistoricalCharts();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This mirrors OnAppearing in reverse order: the counter drops first, then updates
            // stop.
            _sensorChartsViewModel.SensorReadingsUpdater.DecrementEnabledCounter();
            _sensorChartsViewModel.StopSensorReadingUpdates();
        }
    }
}
