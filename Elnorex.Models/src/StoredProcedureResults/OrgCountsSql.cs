/*
 * Plain data row holding four counts: users, controllers, sensors and copilot programs.
 */
namespace Elnorex.Models.StoredProcedureResults
{
    public class OrgCountsSql
    {
        public int UserQty { get; set; }
        public int ControllerQty { get; set; }
        public int SensorQty { get; set; }
        public int CopilotProgramQty { get; set; }
    }
}
