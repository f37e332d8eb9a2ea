/*
 * Carries the exception behind a failed sensor-readings refresh to SensorReadingsUpdateFailed
 * event handlers.
 */
using System;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class SensorReadingsUpdateFailedEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public SensorReadingsUpdateFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
