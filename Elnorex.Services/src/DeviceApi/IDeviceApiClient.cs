/*
 * Declares BaseUri plus six methods whose signatures match members of ICloudApiClient. It does not
 * inherit that interface, so the two types are separate and not interchangeable.
 */
using Elnorex.Models.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elnorex.Services.DeviceApi
{
    public interface IDeviceApiClient
    {
        Uri BaseUri { get; }

        Task<byte[]> GetFlatBuffersControllerBytes(string deviceId, int version);

        Task<byte[]> GetFlatBuffersModuleBytes(string serialNumber, string deviceId, byte version);

        Task<ParticleContainer> GetParticleContainer(string deviceId);

        Task<ParticleModule> GetParticleModule(string serialNumber);

        Task<ParticleModuleGroup> GetParticleModuleGroup(string serialNumber);

        Task<IEnumerable<string>> GetUnregisteredModules(IEnumerable<string> serialNumbers);
    }
}
