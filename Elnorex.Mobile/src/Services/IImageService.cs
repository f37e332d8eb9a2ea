/*
 * A contract for resizing image bytes within limits on the small side and the large side.
 */
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public interface IImageService
    {
        Task<byte[]> ResizeImage(byte[] imageData, double smallSideMax, double largeSideMax);
    }
}
