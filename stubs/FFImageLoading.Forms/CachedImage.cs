// Stands in for FFImageLoading.Forms.CachedImage and FFImageLoading.Cache.CacheType: an Image (Source, Aspect
// and the rest are Xamarin.Forms' own) that carries how long and where its loaded picture may be cached.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public FFImageLoading.Cache.CacheType? CacheType { get; set; }

        public TimeSpan? CacheDuration { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory
    }
}
