namespace Elnorex.Models.Operational
{
    /// <summary>
    /// One row of the latest readings of a controller.
    /// </summary>
    public class LatestControllerDataPointSql
    {
    }
}
