// Stands in for FFImageLoading.Forms.Platform.CachedImageRenderer (Android), called by 002's MainActivity:
// there are no renderers to register on this machine.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
