/*
 * Plain data row holding a controller count for one platform and offline state.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ControllerOnlineOfflineAdminSql
    {
        public IotPlatform Platform { get; set; }

        public bool IsOffline { get; set; }

        public int Count { get; set; }
    }
}
