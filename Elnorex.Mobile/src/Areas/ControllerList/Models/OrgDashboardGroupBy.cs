/*
 * The two ways the organization dashboard can group its items: by module or by sensor type.
 */
namespace Elnorex.Mobile.Areas.ControllerList.Models
{
    public enum OrgDashboardGroupBy
    {
        Module = 0,
        SensorType = 1
    }
}
