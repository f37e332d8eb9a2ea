namespace Elnorex.Models.Api
{
    /// <summary>
    /// What a sensor trigger may use on its controller, as the cloud service answers for a trigger being edited.
    /// </summary>
    public class SensorTriggerOptions
    {
        public bool AdaptiveLightDimming { get; set; }

        public bool ProportionalControl { get; set; }
    }
}
