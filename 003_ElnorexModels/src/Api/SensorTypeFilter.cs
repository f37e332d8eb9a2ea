namespace Elnorex.Models.Api
{
    /// <summary>
    /// ShowAll, ShowEnvironment and ShowNutrients are other names of All, Environmental and
    /// Nutrients.
    /// </summary>
    public enum SensorTypeFilter
    {
        All,
        ShowAll = All,
        Environmental,
        ShowEnvironment = Environmental,
        Nutrients,
        ShowNutrients = Nutrients
    }
}
