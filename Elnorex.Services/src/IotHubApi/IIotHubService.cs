/*
 * Reads edge module and ESP firmware versions. HasEdgeModuleVersion takes its minimum as a string,
 * while GetEdgeModuleVersion returns a Version.
 */
using System;
using System.Threading.Tasks;

namespace Elnorex.Services.IotHubApi
{
    public interface IIotHubService 
    {
        Task<Version> GetEdgeModuleVersion(string azureEdgeDeviceId, string moduleName);
        Task<Tuple<int?, int?>> GetEspFirmwareVersion(string deviceId);
        Task<bool> HasEdgeModuleVersion(string azureEdgeDeviceId, string moduleName, string minimumVersion);
    }
}
