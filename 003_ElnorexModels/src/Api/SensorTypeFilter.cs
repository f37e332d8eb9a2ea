namespace Elnorex.Models.Api
{
    public enum SensorTypeFilter
    {
        All,
        Environmental,
        Nutrients,

        /// <summary>
        /// Other names of the filters above.
        /// </summary>
        ShowAll = All,
        ShowEnvironment = Environmental,
        ShowNutrients = Nutrients
    }
}
