namespace Elnorex.Models.Operational
{
    public enum DataResolution : int
    {
        Long = 0,
        Short = 1,
        Instantaneous = 2
    }

    public static class DataResolutionExtensions
    {
        public static bool IsHighFrequency(this DataResolution dataResolution)
            => IsHighFrequency((DataResolution?)dataResolution);

        public static bool IsHighFrequency(this DataResolution? dataResolution)
            => (byte?)dataResolution >= (byte)DataResolution.Short;
    }
}
