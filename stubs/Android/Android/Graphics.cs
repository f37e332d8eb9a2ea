// Stands in for Android: Android.Graphics of Mono.Android (typefaces, bitmaps decoded, scaled and compressed with SkiaSharp).
using System;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>A font from the app's assets; nothing draws text here, so it keeps the asset's name.</summary>
    public class Typeface : Java.Lang.Object
    {
        Typeface(string assetPath)
        {
            AssetPath = assetPath;
        }

        internal string AssetPath { get; }

        /// <summary>
        /// Unlike Android, which throws when the asset does not exist, this stub never looks the
        /// font up and keeps any path it is given.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (mgr == null)
                throw new ArgumentNullException(nameof(mgr));
            return new Typeface(path ?? throw new ArgumentNullException(nameof(path)));
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        readonly SKBitmap pixels;

        internal Bitmap(SKBitmap pixels)
        {
            this.pixels = pixels;
        }

        public int Width => pixels.Width;

        public int Height => pixels.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new ArgumentException("width and height must be > 0");
            var scaled = src.pixels.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None);
            return new Bitmap(scaled);
        }

        /// <summary>
        /// Unlike Android, which rejects a quality outside 0 to 100, this stub hands it to
        /// SkiaSharp unchecked.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(pixels))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes an encoded image (JPEG, PNG, WebP…); null when the bytes are no image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var encoded = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)))
            using (var codec = SKCodec.Create(encoded))
                return codec == null ? null : new Bitmap(SKBitmap.Decode(codec));
        }
    }
}
