namespace Elnorex.Models.Api
{
    public enum SensorTypeFilter
    {
        All,
        Environmental,
        Nutrients
    }
}
