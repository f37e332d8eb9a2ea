/*
 * Plain data row pairing a controller id with its IoT platform and optional firmware version.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ControllerPlatformAdminSql
    {
        public int Id { get; set; }

        public IotPlatform Platform { get; set; }

        public int? FirmwareVersion { get; set; }
    }
}
