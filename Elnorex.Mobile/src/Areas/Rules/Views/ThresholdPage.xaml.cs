/*
 * Shows a threshold editor bound to the ThresholdViewModel the caller supplies, with the title and
 * page style set before the XAML is loaded.
 */
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThresholdPage
    {
        public ThresholdPage(ThresholdViewModel viewModel)
        {
            Title = "Threshold";

            Style = Styles.ContentPageStyle;

            BindingContext = viewModel;

            InitializeComponent();
        }
    }
}
