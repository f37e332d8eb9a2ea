/*
 * Describes a module twin's desired and reported properties. Properties, Desired and Reported are
 * top-level types here and are separate from the types of the same names nested inside DeviceTwin.
 * The desired numbers and flags are nullable, so a field absent from the twin stays null instead
 * of becoming 0 or false.
 */
using System.Collections.Generic;

namespace Elnorex.Services.IotHubApi.Models
{
    public class ModuleTwin
    {
        public Properties properties { get; set; }
    }

    public class Properties
    {
        public Desired desired { get; set; }
        public Reported reported { get; set; }
    }

    public class Desired
    {
        public string DortadexDeviceId { get; set; }
        public uint? MaxMaster { get; set; }
        public uint? Priority { get; set; }
        public uint? DeviceId { get; set; }
        public string SecondIp { get; set; }
        public bool? TransmitIrrigationPayloads { get; set; }
        public bool? TransmitEnvironmentPayloads { get; set; }
    }

    public class Reported
    {
        public List<string> Functions { get; set; }
        public List<string> Variables { get; set; }
        public string EthernetIpAddress { get; set; }
    }
}
