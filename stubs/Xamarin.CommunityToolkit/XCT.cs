// Stands in for Xamarin.CommunityToolkit.Helpers.XCT (called by 002's XCTInitCaller): there are no renderers
// to register on this machine.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
