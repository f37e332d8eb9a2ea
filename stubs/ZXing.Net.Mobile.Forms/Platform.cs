// Stands in for ZXing.Net.Mobile.Forms.Android.Platform (called by 002's MainActivity): there are no renderers
// to register on this machine.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
