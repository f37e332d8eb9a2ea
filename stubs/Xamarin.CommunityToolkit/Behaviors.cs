// Stands in for the namespace Xamarin.CommunityToolkit.Behaviors: 001 imports it (AutoConfigureWifiPage.xaml.cs)
// and calls nothing from it; this type only makes the namespace exist.
namespace Xamarin.CommunityToolkit.Behaviors
{
    static class NamespaceMarker
    {
    }
}
