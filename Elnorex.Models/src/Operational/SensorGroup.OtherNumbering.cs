/*
 * Groups sensors into families numbered 1 to 8, with None = 0 as the default.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum SensorGroup : Int32
    {
        None = 0,
        Climate = 1,
        Irrigation = 2,
        Fertigation = 3,
        Weather = 4,
        DigitalInput = 5,
        AnalogInput = 6,
        CurrentLoopInput = 7,
        BacnetInput = 8
    }
}
