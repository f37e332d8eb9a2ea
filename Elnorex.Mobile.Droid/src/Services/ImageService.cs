/*
 * Shrinks encoded image bytes to fit limits on the long and short sides while keeping the aspect
 * ratio, then re-encodes them as JPEG at quality 95 on a worker thread.
 */
using Android.Graphics;
using Elnorex.Mobile.Services;
using System.IO;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Elnorex.Mobile.Droid.Services.ImageService))]
namespace Elnorex.Mobile.Droid.Services
{
    public class ImageService : IImageService
    {
        public async Task<byte[]> ResizeImage(byte[] imageData, double smallSideMax, double largeSideMax)
        {
            return await Task.Run(() =>
            {
                var bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
                var width = bitmap.Width;
                var height = bitmap.Height;
                var newWidth = (double)width;
                var newHeight = (double)height;
                // Square images count as landscape.
                var isLandscape = width >= height;
                var aspectRatio = (double)width / (double)height;

                // The long side is capped first, then the short side, and each cap adjusts the
                // other side by the aspect ratio. Example: 4000x3000 with a long limit of 1024 and
                // a short limit of 768 gives width 1024 and height 768, so the second check does
                // not fire. Images already within the limits keep their size.
                if (isLandscape)
                {
                    if (newWidth > largeSideMax)
                    {
                        newWidth = largeSideMax;
                        newHeight = newWidth / aspectRatio;
                    }
                    if (newHeight > smallSideMax)
                    {
                        newHeight = smallSideMax;
                        newWidth = newHeight * aspectRatio;
                    }
                }
                else
                {
                    if (newHeight > largeSideMax)
                    {
                        newHeight = largeSideMax;
                        newWidth = newHeight * aspectRatio;
                    }
                    if (newWidth > smallSideMax)
                    {
                        newWidth = smallSideMax;
                        newHeight = newWidth / aspectRatio;
                    }
                }
                // Flooring keeps each side from rounding up past its limit.
                newWidth = System.Math.Floor(newWidth);
                newHeight = System.Math.Floor(newHeight);

                // The decoded bitmap, the scaled copy and the stream are all disposed once the
                // JPEG bytes are copied out.
                using (bitmap)
                using (var scaled = Bitmap.CreateScaledBitmap(bitmap, (int)newWidth, (int)newHeight, false))
                using (var resizedImage = new MemoryStream())
                {
                    scaled.Compress(Bitmap.CompressFormat.Jpeg, 95, resizedImage);
                    return resizedImage.ToArray();
                }
            });
        }
    }
}
