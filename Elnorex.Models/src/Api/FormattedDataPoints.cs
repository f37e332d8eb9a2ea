namespace Elnorex.Models.Api
{
    /// <summary>
    /// The latest readings of one module, formatted for display in the requested units.
    /// </summary>
    public class FormattedDataPoints
    {
    }
}
