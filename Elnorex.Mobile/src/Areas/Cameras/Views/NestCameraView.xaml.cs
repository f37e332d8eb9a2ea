/*
 * Code-behind for the reusable camera tile; its layout and bindings all come from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NestCameraView : ContentView
    {
        public NestCameraView()
        {
            InitializeComponent ();
        }
    }
}
