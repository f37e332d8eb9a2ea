namespace Elnorex.Models.Api
{
    /// <summary>
    /// The firmware options of a controller that runs on an IoT Edge device (see ControllerFirmwareOptions for the others).
    /// </summary>
    public class IotEdgeFirmwareOptions
    {
    }
}
