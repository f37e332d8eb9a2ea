/*
 * Enums for edge module kinds and deployment rings use default numbering, so reordering their
 * members changes their numeric values.
 */
using Newtonsoft.Json;

namespace Elnorex.Services.IotHubApi.Models
{
    public enum EdgeModuleType
    {
        BacnetRouterModule, 
        BacnetMSTPModule,
        RadioServiceModule,
        DevicePerformanceModule
    }

    public enum AzureIotDeploymentRing
    {
        None,
        Dev,
        QA,
        Beta,
        Canary,
        Public
    }
}
