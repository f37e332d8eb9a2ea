namespace Elnorex.Models.FlatBuffers.v3.Module
{
    /// <summary>
    /// One bit per day, numbered as in the Module and v2 Module namespaces; Everyday (127) is all
    /// seven bits and None (0) is the default.
    /// </summary>
    public enum fbDayOfWeek : byte {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        Everyday = 127,
    }
}
