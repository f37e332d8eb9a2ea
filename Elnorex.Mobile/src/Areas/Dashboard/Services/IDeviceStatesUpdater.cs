/*
 * A contract for a component that refreshes device states for a set of controllers and module view
 * models. It has an Enabled switch and reports through success and failure events, whose delegate
 * types are declared on DeviceStatesUpdater.
 */
using System.Collections.Generic;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public interface IDeviceStatesUpdater
    {
        IEnumerable<ModuleDevicesViewModel> ModuleDevicesViewModels { get; set; }
        IEnumerable<Container> Controllers { get; set; }
        bool Enabled { get; set; }

        event DeviceStatesUpdater.DeviceStatesUpdatedHandler DeviceStatesUpdated;
        event DeviceStatesUpdater.DeviceStatesUpdateFailedHandler DeviceStatesUpdateFailed;
    }
}
