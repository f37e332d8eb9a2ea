namespace Elnorex.Models.Api
{
    /// <summary>
    /// One name a filter: the organisation dashboard's settings list every name (Enum.GetValues).
    /// </summary>
    public enum SensorTypeFilter
    {
        ShowAll,
        ShowEnvironment,
        ShowNutrients
    }
}
