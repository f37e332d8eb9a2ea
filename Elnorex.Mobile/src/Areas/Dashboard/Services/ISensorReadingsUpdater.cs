/*
 * A contract for polling sensor readings for a set of controllers and module view models. It keeps
 * the last readings it fetched and raises events on success or failure.
 */
using System.Collections.Generic;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public interface ISensorReadingsUpdater
    {
        IEnumerable<Container> Controllers { get; set; }
        IEnumerable<SensorReading> LastSensorReadings { get; }
        IEnumerable<ModuleSensorsViewModel> ModuleSensorsViewModels { get; set; }
        bool Enabled { get; }
        bool EnableBypassDatabase { get; set; }

        /// <summary>
        /// Enabled is read-only here; callers change it through these paired counter calls.
        /// </summary>
        void IncrementEnabledCounter();
        void DecrementEnabledCounter();

        event SensorReadingsUpdater.SensorReadingsUpdatedHandler SensorReadingsUpdated;
        event SensorReadingsUpdater.SensorReadingsUpdateFailedHandler SensorReadingsUpdateFailed;
    }
}
