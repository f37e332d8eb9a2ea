namespace Elnorex.Models.Operational
{
    /// <summary>
    /// OneHour, TenMinute and AllAvailable are other names of Long, Short and Instantaneous (0 to 2).
    /// ThreeMinute is 3, after AllAvailable (2), so numeric order does not match fineness. Compare
    /// members by name, not with &lt; or &gt;; IsHighFrequency counts everything from Short up.
    /// </summary>
    public enum DataResolution : byte
    {
        Long = 0,
        OneHour = 0,
        Short = 1,
        TenMinute = 1,
        Instantaneous = 2,
        AllAvailable = 2,
        ThreeMinute = 3
    }

    public static class DataResolutionExtensions
    {
        public static bool IsHighFrequency(this DataResolution dataResolution)
            => IsHighFrequency((DataResolution?)dataResolution);

        public static bool IsHighFrequency(this DataResolution? dataResolution)
            => (byte?)dataResolution >= (byte)DataResolution.Short;
    }
}
