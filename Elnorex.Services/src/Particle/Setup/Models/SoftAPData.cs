/*
 * Collects in one mutable object the values gathered during the wireless setup exchange and the
 * password to send, with no logic of its own.
 */
using System;

namespace Particle.Setup.Models
{
    public class SoftAPData
    {
        public string ClaimCode { get; set; }
        public SoftAPVersion Version { get; set; }
        public SoftAPDeviceId DeviceId { get; set; }
        public SoftAPPublicKey PublicKey { get; set; }
        public SoftAPScanAP ScanAP { get; set; }
        public string Password { get; set; }
    }
}
