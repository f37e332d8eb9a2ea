/*
 * Code-behind for a view whose layout and bindings to Descriptions and OtherRuleDescriptions come
 * from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RuleDescriptions : ContentView
    {
        public RuleDescriptions()
        {
            // Builds the XAML-defined children; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
