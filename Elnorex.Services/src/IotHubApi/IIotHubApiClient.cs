/*
 * Declares asynchronous operations on Azure IoT Hub and IoT Edge devices. These cover reading and
 * writing device and module twins, setting deployment tags, restarting edge modules, and reading
 * or writing BACnet devices through an edge module chosen by EdgeModuleType. Most methods take the
 * edge device's id string first; BACnet calls then add the module type and a uint device id. Many
 * return a bool or a (success, message) pair, so callers must check the result.
 */
using Elnorex.Models;
using Elnorex.Models.Api;
using Elnorex.Models.AzureIotEdge;
using Elnorex.Models.Operational;
using System.IO.BACnet;
using Elnorex.Services.IotHubApi.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DeviceTwin = Elnorex.Services.IotHubApi.Models.DeviceTwin;
using Container = Elnorex.Models.Operational.Container;
using Customer = Elnorex.Models.Operational.Customer;

namespace Elnorex.Services.IotHubApi
{
    public interface IIotHubApiClient
    {
        Task<DeviceTwin.Tags> GetDeviceTags(string azureEdgeDeviceId);
        Task<DeviceTwin> GetDeviceTwin(string azureDeviceId);
        Task<bool> SetDeviceTwin(string azureDeviceId, DeviceTwin deviceTwin);
        Task<IEnumerable<ModuleTwinImage>> GetModuleTwinImages(string azureEdgeDeviceId);
        Task<bool> PostToConfigModule(string azureEdgeDeviceId, string dortadexDeviceId);
        Task SetDeploymentTags(Container container, string userName, AzureIotEdgeProduct product, AzureIotEdgeDeploymentRing deploymentRing);
        /// <summary>
        /// Unlike the Container overload, this one takes the edge id, customer and time zone
        /// separately and returns a string.
        /// </summary>
        Task<string> SetDeploymentTags(string azureEdgeDeviceId, Customer customer, string userName, string timeZone, AzureIotEdgeProduct product, AzureIotEdgeDeploymentRing deploymentRing);
        Task<AzureIotEdgeDeploymentDetails> GetProductDeployment(string azureEdgeDeviceId);
        Task<bool> PostToBacnetModule(string azureEdgeDeviceId, EdgeModuleType moduleType, uint? maxMaster, uint? writePriority, uint? deviceId, string secondIp);
        Task<uint> GetMaxMstpMaster(string azureEdgeDeviceId);
        Task<uint> GetBacnetWritePriority(string azureEdgeDeviceId, EdgeModuleType moduleType);
        /// <summary>
        /// Returns the raw HttpResponseMessage, which leaves status checks, reading the body and
        /// disposal to the caller.
        /// </summary>
        Task<HttpResponseMessage> Query(string query);
        Task<bool> RestartEdgeModule(string azureEdgeDeviceId, EdgeModuleType moduleType);
        /// <summary>
        /// Targets a module by its name string instead of by EdgeModuleType.
        /// </summary>
        Task<bool> RestartEdgeModule(string azureEdgeDeviceId, string moduleName);
        Task<string> GetEdgeModuleImageName(string azureEdgeDeviceId, string moduleName);
        Task<(string status, DateTime? lastStartTimeUtc)> GetEdgeHubStatus(string azureEdgeDeviceId);
        Task<uint> GetBacnetDeviceId(string azureEdgeDeviceId, EdgeModuleType moduleType);
        Task<Tuple<DeviceTwin, AzureIotDeploymentRing>> GetEspDeviceDetails(string deviceId, string edgeDeviceId);
        Task<string> GetRevPiPortBIp(string azureEdgeDeviceId);
        Task<string> GetDeviceIp(string azureEdgeDeviceId);
        Task<IEnumerable<BacnetDeviceList>> GetBacnetDeviceList(string azureEdgeDeviceId, EdgeModuleType moduleType);
        Task<Web.CustomerPortal.Models.BacnetDeviceObjectModel> GetBacnetDeviceObjectList(string azureEdgeDeviceId, EdgeModuleType moduleType, uint deviceId);
        Task<BacnetObjectPropertyModel> GetBacnetObjectPropertyList(string azureEdgeDeviceId, EdgeModuleType moduleType, uint deviceId, BacnetObjectTypes objectType, uint instance);
        /// <summary>
        /// deviceId is an int that defaults to -1, a value that no uint device id used by the other
        /// BACnet calls can take.
        /// </summary>
        Task<bool> SignalWhoIs(string azureEdgeDeviceId, EdgeModuleType moduleType, int deviceId = -1);
        Task<(bool success, string message)> WritePresentValue(string azureEdgeDeviceId, EdgeModuleType moduleType, uint deviceId, BacnetObjectTypes objectType, uint instance, string value);
        Task CopyDeviceTagsJson(string oldEdgeDeviceId, string newEdgeDeviceId);
        Task<ModuleTwin> GetModuleTwin(string azureEdgeDeviceId, EdgeModuleType moduleType);
        Task<bool> SetModuleTwin(string azureEdgeDeviceId, EdgeModuleType moduleType, ModuleTwin moduleTwin);
        /// <summary>
        /// Copies from the first edge id to the second, the same old-then-new order that
        /// CopyDeviceTagsJson uses.
        /// </summary>
        Task CopyBacnetProperties(string oldEdgeDevieId, string newEdgeDeviceId, EdgeModuleType moduleType);
    }
}
