/*
 * Carries a batch of sensor readings, whether polled or pushed over SignalR, to
 * SensorReadingsUpdated event handlers.
 */
using System;
using System.Collections.Generic;
using Elnorex.Mobile.Areas.Dashboard.Models;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class SensorReadingsUpdatedEventArgs : EventArgs
    {
        public IEnumerable<SensorReading> SensorReadings { get; }

        public SensorReadingsUpdatedEventArgs(IEnumerable<SensorReading> sensorReadings)
        {
            SensorReadings = sensorReadings;
        }
    }
}
