/*
 * Categories that Sensor.GetSensorGroup assigns, with None as its final fallback.
 */
namespace Elnorex.Models.Operational
{
    public enum SensorGroup
    {
        Climate,
        Irrigation,
        Fertigation,
        Weather,
        DigitalInput,
        AnalogInput,
        CurrentLoopInput,
        BacnetInput,
        None
    }


}
