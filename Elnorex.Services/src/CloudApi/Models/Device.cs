/*
 * Describes one device to be set on a module: the owning module Guid, hardware channel, type, name
 * and shared flag. Nullable fields hold pump flow, pump head, dial position and lighting voltages.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Services.CloudApi.Models
{
    public class Device
    {
        public Guid ModuleId { get; set; }
        public ParticleDevice ParticleDevice { get; set; }
        public DeviceType DeviceType { get; set; }
        public string Name { get; set; }
        public decimal? MaxGallonsPerHour { get; set; }
        public SolutionType SolutionType { get; set; }
        public bool IsShared { get; set; }
        public HeAndersonPumpHead? HeAndersonPumpHead { get; set; }
        public byte? HeAndersonDialPosition { get; set; }
        public decimal? MinimumLightingVoltage { get; set; }
        public decimal? InactiveLightingVoltage { get; set; }
    }
}
