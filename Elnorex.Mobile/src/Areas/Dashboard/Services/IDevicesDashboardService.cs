/*
 * A contract for building dashboard view models for a controller's device states and manual tasks.
 * It also applies newly received device states to the existing models. It exposes when a device
 * update started, so that long-running updates can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Annotations;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public interface IDevicesDashboardService
    {
        IEnumerable<Container> SelectedControllers { set; }

        Task<DeviceStateViewModel[]> GetDeviceStateViewModels(Container container, CancellationToken cancellationToken = default);
        void UpdateDeviceStateViewModel(Container container, DeviceStates deviceStates);

        /// <summary>
        /// The container parameter is annotated NotNull, so callers must pass one.
        /// </summary>
        Task<ManualTaskViewModel[]> GetManualTaskViewModels([NotNull] Container container, CancellationToken cancellationToken = default);

        DateTimeOffset? StartedUpdatingDeviceTime { get; }

        void CancelAnyLongRunningUpdates();
    }
}
