using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// A request to update a Particle Controller to a specific version of the Elnorex firmware.
    /// </summary>
    public class ControllerFirmwareUpdateRequest
    {
        /// <summary>
        /// Identifies the firmware target device by its hardware type. Hydropid or Hydroport.
        /// </summary>
        public string ProductIdOrSlug { get; set; }

        /// <summary>
        /// The semvar x.y version of the firmware to update the Elnorex Controller's Electron to.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets an instance of the <see cref="ControllerFirmwareUpdateRequest"/> class.
        /// </summary>
        public ControllerFirmwareUpdateRequest() { }
    }
}
